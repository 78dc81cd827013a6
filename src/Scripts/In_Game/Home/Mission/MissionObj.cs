/*
 * Drives one mission row: SetInfo fills the title, progress text and bar, reward icons and action
 * button from a MissionInfo. The button's look and click behavior follow the status code, where 1
 * shows a claim button with a red point, 2 shows a go-to button and 3 a received button. Reward
 * icons are pooled objects tracked in rewardlist and returned to the pool on each SetInfo and
 * Reset, so icons do not pile up when a row is reused. Claiming calls Mission_Complete, and on
 * success the row refetches the mission list, then calls CheckRedPoint and ChangeTab on temp_main,
 * while the rewards appear in the common popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using ElneRo;
using MasterClass;

public class MissionObj : MonoBehaviour, IReset
{
    public const string BUTTONGO = "patron_saint_button_yellow";
    public const string BUTTONRECIVE = "patron_saint_button_red";
    public const string MISSIONREWARD = "MissionReward";
    enum BUTTON_STATUS
    {
        COMPLETE = 1,
        GOTO = 2,
        RECEIVED = 3
    }
    public Text title_Text;
    public Text progress_Text;
    public GameObject reward_Obj;
    public GameObject confirm_Btn;
    public Text confirm_Text;
    public Image progress_Filled;
    private Image confirm_image;
    private Sprite yellowBtn_sprite;
    private Sprite redBtn_sprite;
    public GameObject red_Point;
    private List<GameObject> rewardlist = new List<GameObject>();
    private Mission_Main temp_main;
    private string mission_id;
    private string nowType;
    private int nowStatus;
    
    /// <summary>
    /// Looks up this row's master mission entry by mission_id on every read, so it only works after
    /// SetInfo has set the id.
    /// </summary>
    private Mission_Data target_mission_data
    {
        get
        {
            return MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Mission_Data>>(ENUM.MasterData.mission_data)[mission_id];
        }
    }

    void Awake()
    {
        EventListener.Get(confirm_Btn).onClick = OnClick;
    }

    /// <summary>
    /// Clearing confirm_image means SetInfo must run again before SetButtonStatus can change the
    /// sprite.
    /// </summary>
    public void Reset()
    {
        PoolManager.Instance.DespawnList(MISSIONREWARD, rewardlist);
        confirm_image = null;
    }

    public void SetInfo(CLASS.MissionInfo mInfo, Mission_Main _main, string _nowType)
    {
        temp_main = _main;
        nowType = _nowType;
        yellowBtn_sprite = SpriteManager.Instance.LoadSprite(BUTTONGO);
        redBtn_sprite = SpriteManager.Instance.LoadSprite(BUTTONRECIVE);
        // Fetched before SetButtonStatus below, which writes this image's sprite.
        confirm_image = Utility.GetComponent<Image>(confirm_Btn, "Bg_Image");

        PoolManager.Instance.DespawnList(MISSIONREWARD, rewardlist);

        title_Text.text = mInfo.title;
        progress_Text.text = Localization.GetString("019000052") + mInfo.nowprogress + "/" + mInfo.maxprogress;
        // The fill is the completed fraction, for example 3 of 5 gives 0.6.
        progress_Filled.fillAmount = Utility.LoadFloat(mInfo.nowprogress) / Utility.LoadFloat(mInfo.maxprogress);
        nowStatus = mInfo.status;
        mission_id = mInfo.id;
        SetButtonStatus();

        foreach (CLASS.ItemInfo item in mInfo.itemarray)
        {
            GameObject _item = PoolManager.Instance.SpawnInList(MISSIONREWARD, reward_Obj, rewardlist);
            _item.GetComponent<Item_OneSlot>().SetInfo(item.id, item.count, item.type);
            _item.SetActive(true);
        }
    }

    private void SetButtonStatus()
    {
        // Hidden by default, so only the status 1 case turns it back on.
        red_Point.SetActive(false);
        switch ((BUTTON_STATUS)nowStatus)
        {
            case BUTTON_STATUS.COMPLETE:
                confirm_Btn.SetActive(true);
                confirm_Text.text = Localization.GetString("005000026");
                confirm_image.sprite = yellowBtn_sprite;
                red_Point.SetActive(true);
                break;
            case BUTTON_STATUS.GOTO:
                confirm_Text.text = Localization.GetString("016000008");
                confirm_image.sprite = yellowBtn_sprite;
                // A movetype of -1 hides the button, leaving the row with no action.
                confirm_Btn.SetActive(target_mission_data.movetype == -1 ? false : true);
                break;
            case BUTTON_STATUS.RECEIVED:
                confirm_Btn.SetActive(true);
                confirm_Text.text = Localization.GetString("019000053");
                confirm_image.sprite = redBtn_sprite;
                break;
        }
    }

    private void OnClick(GameObject mbtn)
    {
        AudioManager.Instance.PlayEffect(CONST.SE_Common);
        // Status 3 has no case, so tapping a received row only plays the sound.
        switch ((BUTTON_STATUS)nowStatus)
        {
            case BUTTON_STATUS.COMPLETE:
                GameAPI.Instance.Mission_Complete(mission_id, OnMission_Complete);
                // Hidden at once, before the reply arrives. On success OnMission_List later calls
                // CheckRedPoint on temp_main.
                red_Point.SetActive(false);
                break;
            case BUTTON_STATUS.GOTO:
                GameManager.Instance.MoveByTypeAndValue(target_mission_data.movetype, target_mission_data.movevalue);
                temp_main.SetCatchGoTo(true);
                break;

        }
    }

    private void OnMission_Complete(bool isSuccess, int errorCode, object obj)
    {
        if (isSuccess)
        {
            API.EventLog("Mission", "1", "1");
            // The list refetch starts before the rewards are read. The reward array comes from the
            // stored Mission_Complete response, not from the list reply.
            GameAPI.Instance.Mission_List(OnMission_List);
            APIClass.Mission_Complete.Receive_List[] _res = GameAPI.Instance.GetMission_Complete().receive_list;
            CLASS.ItemInfo[] _itemArray = new CLASS.ItemInfo[GameAPI.Instance.GetMission_Complete().receive_list.Length];
            for (int i = 0; i < GameAPI.Instance.GetMission_Complete().receive_list.Length; i++)
            {
                _itemArray[i] = new CLASS.ItemInfo(_res[i].reward_id, (ENUM.ItemOneSlotType)_res[i].reward_type, _res[i].quantity, _res[i].reward_lv);
            }
            GameManager.Instance.ShowCommonObtain(_itemArray);
        }
    }

    private void OnMission_List(bool isSuccess, int errorCode, object obj)
    {
        if (isSuccess)
        {
            temp_main.CheckRedPoint();
            temp_main.ChangeTab(nowType);
        }
    }
}
