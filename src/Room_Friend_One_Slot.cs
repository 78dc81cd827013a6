/*
 * One row in the friend list. It shows a friend's name, like count and leader unit, and offers a
 * visit button. Its label and sprite depend on whether the friend was already liked today.
 * Pressing it stores the friend's nickname and UID as RoomFriend panel info and requests that
 * friend's house. Only a successful reply saves current character positions and loads the
 * RoomFriend scene.
 */
using UnityEngine;
using ElneRo;

public class Room_Friend_One_Slot : MonoBehaviour
{
    #region field
    public UnityEngine.UI.Text nameText;
    public UnityEngine.UI.Text likeText;
    public GameObject visitButton;
    public CharacterFrame characterFrame;
    private APIClass.House_Get_Friends.Friend_Data m_Data;
    private string m_UID;
    #endregion

    #region mono
    private void OnEnable()
    {
        // The click handler is bound on enable and cleared on disable, which fits rows being
        // reused through a pool.
        EventListener.Get(visitButton).onClick = OnClick;
    }

    private void OnDisable()
    {
        EventListener.Get(visitButton).onClick = null;
    }
    #endregion

    #region function
    public void SetInfo(string uid, APIClass.House_Get_Friends.Friend_Data data)
    {
        // The UID is kept apart from the data because the house request and panel info need it,
        // and the data carries no UID field.
        m_UID = uid;
        m_Data = data;
        likeText.text = Localization.GetString("805020268", new object[]
        {
            data.pressed_like_count
        });
        nameText.text = MonoBehaviourSingleton<DataManager>.Instance.GetNickName(data.nickname);
        characterFrame.SetInfo(data.leader_unit, data.leader_unit_lv, data.leader_unit_star_lv, data.leader_unit_quality_lv);
        SetButton();
    }

    private void SetButton()
    {
        UnityEngine.UI.Text text = Utility.GetComponent<UnityEngine.UI.Text>(visitButton, "Text");
        // Liked-today rows use the 805020271 label and blue sprite; all others use 805020270 and
        // red.
        var key = m_Data.is_liked_today ? "805020271" : "805020270";
        text.text = Localization.GetString(key);
        UnityEngine.UI.Image buttonImg = Utility.GetComponent<UnityEngine.UI.Image>(visitButton, "Background");
        var spriteName = m_Data.is_liked_today ? "common_button_blue1" : "common_button_red1";
        buttonImg.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(spriteName);
    }

    private void OnClick(GameObject obj)
    {
        if (obj == visitButton)
        {
            object[] param = new object[] {
                MonoBehaviourSingleton<DataManager>.Instance.GetNickName(m_Data.nickname),
                m_UID
            };
            // The panel info is set before the request, so RoomFriend can read the nickname and
            // UID once its scene loads.
            MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.RoomFriend, ENUM.PanelType.Main, param);

            MonoBehaviourSingleton<GameAPI>.Instance.House_Get_Player_House(m_UID, (bool isSuccess, int errorCode, object userData) =>
            {
                if (isSuccess)
                {
                    // Positions are saved before switching scenes so the room can be restored
                    // afterward; on failure nothing happens and the player stays here.
                    MonoBehaviourSingleton<Room.AIManager>.Instance.SaveCharacterPosition();
                    MonoBehaviourSingleton<GameManager>.Instance.LoadScenes("RoomFriend");
                }
            }, true, null);
        }
    }
    #endregion
}
