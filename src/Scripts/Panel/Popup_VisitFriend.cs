/*
 * A popup listing friends whose rooms can be visited. Each time it opens it reads the friend data
 * cached by GameAPI and shows a hint when there are no friends. It then spawns one pooled
 * Room_Friend_One_Slot per friend next to a template object. A slider and the scroll view drive
 * each other so either can scroll the list. Closing despawns the rows and drops the data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class Popup_VisitFriend : GamePanel
{
    #region field
    public GameObject friendObj;
    public GameObject closeButton;
    public GameObject noFriendHintObj;
    public Slider slider;
    public ScrollRect scrollRect;
    public Text titleText;
    public Text noFirendHintText;

    private const string OBJ_NAME = "Popup_VisitFriend_FriendObj";
    private List<GameObject> m_FriendObjList = new List<GameObject>();
    private APIClass.House_Get_Friends m_FriendData;
    #endregion

    #region mono
    private void Start()
    {
        EventListener.Get(closeButton).onClick = OnClick;
        // The two listeners mirror each other's value so dragging either the slider or the list
        // moves the other one.
        slider.onValueChanged.AddListener((float a) =>
        {
            scrollRect.verticalNormalizedPosition = slider.value;
        });
        scrollRect.onValueChanged.AddListener((Vector2 a) =>
        {
            slider.value = scrollRect.verticalNormalizedPosition;
        });
    }
    #endregion
    #region delegate

    #endregion

    #region function
    protected override void OnIn()
    {
        titleText.text = Localization.GetString("805020269");
        noFirendHintText.text = Localization.GetString("005000093");
        m_FriendData = MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Get_Friends();
        // Count <= 0 shows the hint; the friends dictionary itself is read without a null check.
        noFriendHintObj.SetActive(m_FriendData.friends.Count <= 0);

        PopulateFriend();
    }

    protected override void OnOut()
    {
        m_FriendData = null;
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(OBJ_NAME, m_FriendObjList);
    }

    private void PopulateFriend()
    {
        if (m_FriendData == null)
            return;

        foreach (var key in m_FriendData.friends.Keys)
        {
            var obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(OBJ_NAME, friendObj, m_FriendObjList);
            // Rows are parented under the template's parent so they appear in the same layout
            // container, with scale reset in case the pool changed it.
            obj.transform.SetParent(friendObj.transform.parent);
            obj.transform.localScale = Vector3.one;

            var script = obj.GetComponent<Room_Friend_One_Slot>();
            // The dictionary key is the friend's UID, which the slot uses for the visit request.
            script.SetInfo(key, m_FriendData.friends[key]);

            obj.SetActive(true);
        }
    }

    private void OnClick(GameObject obj)
    {
        if (obj == closeButton)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Close);
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.VisitFriend);
        }
    }
    #endregion
}
