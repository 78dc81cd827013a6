/*
 * Before a stage, requests the list of support players and shows one pooled slot per player. In
 * opens the panel only after the request succeeds and the slots are built. Each slot receives the
 * stage id, so SetInfo must run before In. Closing the panel returns the slots to the pool.
 */
using System.Collections.Generic;
using UnityEngine;
using ElneRo;

/// <summary>
/// 進入關卡前選擇支援的玩家 (Player_Stage_Support): 每位玩家一個SelectedFriend_OneSlot, 點選後進入關卡
/// SetInfo: 關卡ID
/// </summary>
public class Popup_SelectedFriendSupport : GamePanel
{
    public GameObject closeBtnObj;
    public GameObject friendOneSlotObj;

    private string stageId;
    private readonly string FRIEND_ONESLOT_OBJ_TAG = "SELECTED_FRIEND_ONESLOT_OBJ_TAG";
    private List<GameObject> m_FriendOneSlotObjList = new List<GameObject>();

    void Awake()
    {
        EventListener.Get(closeBtnObj).onClick = OnClickFunction;
    }

    public override void SetInfo(params object[] _data)
    {
        // Expects a stage id string at index 0; any other type throws InvalidCastException.
        stageId = (string)_data[0];
    }

    public override void In()
    {
        // On failure base.In is never called, so the panel does not open.
        GameAPI.Instance.Player_Stage_Support((bool isSuccess, int errorCode, object userData) =>
        {
            if (isSuccess)
            {
                CreateFriendsAndSetInfo();
                base.In();
            }
        });
    }

    protected override void OnOut()
    {
        PoolManager.Instance.DespawnList(FRIEND_ONESLOT_OBJ_TAG, m_FriendOneSlotObjList);
    }

    private void CreateFriendsAndSetInfo()
    {
        // Slots from an earlier showing are returned first, so calling In again does not duplicate
        // them.
        PoolManager.Instance.DespawnList(FRIEND_ONESLOT_OBJ_TAG, m_FriendOneSlotObjList);
        foreach (string friendKey in GameAPI.Instance.GetPlayer_Stage_Support().support_data.Keys)
        {
            GameObject friendOneSlot = PoolManager.Instance.SpawnInList(FRIEND_ONESLOT_OBJ_TAG, friendOneSlotObj, m_FriendOneSlotObjList);
            // Each slot is named after its support_data key, which the slot also receives with the
            // stage id.
            friendOneSlot.name = friendKey;
            friendOneSlot.GetComponent<SelectedFriend_OneSlot>().SetInfo(friendKey, stageId);
            friendOneSlot.SetActive(true);
        }
    }

    private void OnClickFunction(GameObject btn)
    {
        AudioManager.Instance.PlayEffect(CONST.SE_Close);
        PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.SelectedFriendSupport);
    }
}
