/*
 * One row of the arena mission list. SetInfo stores the mission key and type, copies the status
 * and progress value from GameAPI's player arena mission list, and RefreshUI builds the title,
 * button, progress and reward icons from the mission_data and cmn_reward_data master tables, which
 * are keyed by the same missionKey. The button works by status. On Complete it claims the reward
 * through the server; on success it marks the cached mission Received, redraws the button, has the
 * ArenaChallengeReward popup recheck its receive-all button, and shows the rewards. On Going it
 * closes that popup and navigates to the mission's target. RefreshVariableAndUI re-reads the
 * status after outside changes, and SetInfo must come first because every lookup uses missionKey
 * and missionType.
 */
using UnityEngine;
using ElneRo;
using UnityEngine.UI;
using System.Collections.Generic;

public class ArenaMission_OneSlot : MonoBehaviour
{
    public UnityEngine.UI.Text titleText;
    public GameObject redPointObj;
    public GameObject confirmBtn;
    public GameObject progressObj;
    public GameObject progressBarObj;
    public GameObject progressTextTypeObj;
    public Image progressFilledImage;

    private string missionKey;
    private int missionValue;
    /// <summary>
    /// Raw status from the player data; it is compared against the MissionStatus values.
    /// </summary>
    public int missionStatus;
    /// <summary>
    /// These numbers match the status bytes stored in the player mission data.
    /// </summary>
    private enum MissionStatus { Complete = 1, Going = 2, Received = 3 }
    private MissionType missionType;
    /// <summary>
    /// The numeric value, as a string, selects the refresh_type entry; for example, HighestReward
    /// reads key "2".
    /// </summary>
    private enum MissionType { DailyChallenge = 1, HighestReward = 2 }
    private const string BUTTON_GO_BG_SPRITE_NAME = "patron_saint_button_yellow";
    private const string BUTTON_RECIVE_BG_SPRITE_NAME = "patron_saint_button_red";

    public GameObject rewardObj;
    /// <summary>
    /// Filled by CreateRewardAndSetInfo in the same order as the reward icons, and passed to
    /// ShowCommonObtain after a successful claim.
    /// </summary>
    private CLASS.ItemInfo[] itemInfoArray;
    private readonly string REWARD_OBJ_TAG = "REWARD_OBJ_TAG";
    /// <summary>
    /// Icons spawned for this row, kept so the next refresh can return them to the pool first.
    /// </summary>
    private List<GameObject> m_RewardObjList = new List<GameObject>();

    private void Awake()
    {
        EventListener.Get(confirmBtn).onClick = OnClickFunction;
    }

    #region SetInfo
    public void SetInfo(string _missionKey, int _missionType)
    {
        missionKey = _missionKey;
        missionType = (MissionType)_missionType;
        RefreshPlayerMissionVariable();
        RefreshUI();
    }
    #endregion SetInfo

    #region OnClickFunction
    public void OnClickFunction(GameObject clickedObj)
    {
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
        // Received has no case, so a click on a received mission only plays the sound.
        switch (missionStatus)
        {
            case (int)MissionStatus.Complete:
                MonoBehaviourSingleton<GameAPI>.Instance.Mission_Complete(missionKey, (bool isSuccess, int errorCode, object userData) =>
                 {
                     if (isSuccess)
                     {
                         API.EventLog("Mission", "1", "1");
                         // The local cache is updated instead of being fetched again. The re-read
                         // that follows then gets Received, so SetButton shows the received label
                         // and hides the red point.
                         MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Arena_Mission_List().refresh_type[((int)missionType).ToString()].mission_data[missionKey].status = (byte)MissionStatus.Received;
                         RefreshPlayerMissionVariable();
                         SetButton();
                         // Tells the reward popup to re-evaluate its receive-all button, since
                         // this mission can no longer be claimed.
                         MonoBehaviourSingleton<PanelManager>.Instance.GetPopPanelScript<Popup_ArenaChallengeReward>(ENUM.PopPanelType.ArenaChallengeReward).CheckReceiveAllBtn();
                         MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_su02");//領獎成功
                         // Shows the rewards built during the last refresh, which are the ones
                         // configured for this missionKey.
                         MonoBehaviourSingleton<GameManager>.Instance.ShowCommonObtain(itemInfoArray);
                     }
                 });
                break;
            case (int)MissionStatus.Going:
                // The popup is closed before MoveByTypeAndValue, with the destination taken from
                // the mission's master row.
                MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.ArenaChallengeReward);
                MasterClass.Mission_Data masterData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Mission_Data>>(ENUM.MasterData.mission_data)[missionKey];
                MonoBehaviourSingleton<GameManager>.Instance.MoveByTypeAndValue(masterData.movetype, masterData.movevalue);
                break;
        }
    }
    #endregion OnClickFunction

    public void RefreshVariableAndUI()
    {
        RefreshPlayerMissionVariable();
        RefreshUI();
    }

    #region RefreshPlayerMissionVariable
    private void RefreshPlayerMissionVariable()
    {
        // Both keys must exist, or the indexers throw; the same lookup is used when a claim
        // succeeds.
        APIClass.Player_Arena_Mission_List.Refresh_Type.Mission_Data missionData = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Arena_Mission_List().refresh_type[((int)missionType).ToString()].mission_data[missionKey];
        missionValue = missionData.mission_value;
        missionStatus = missionData.status;
    }
    #endregion RefreshPlayerMissionVariable

    #region RefreshUI
    private void RefreshUI()
    {
        SetTitle();
        SetButton();
        SetProgress();
        CreateRewardAndSetInfo();
    }
    #region SetTitle
    private void SetTitle()
    {
        MasterClass.Mission_Data masterData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Mission_Data>>(ENUM.MasterData.mission_data)[missionKey];
        // The master name is a localization key whose text takes the threshold as its format
        // argument.
        titleText.text = string.Format(Localization.GetString(MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Mission_Data>>(ENUM.MasterData.mission_data)[missionKey].name), masterData.threshold);
    }
    #endregion SetTitle
    #region SetButton
    private void SetButton()
    {
        //改按鈕狀態
        Utility.GetComponent<Image>(confirmBtn, "Bg_Image").sprite = (missionStatus == (int)MissionStatus.Going) ? MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(BUTTON_GO_BG_SPRITE_NAME) : MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(BUTTON_RECIVE_BG_SPRITE_NAME);
        // The background sprite is yellow only for Going; Complete and Received both use the red
        // one. Any other status value leaves the button's visibility and text unchanged.
        switch (missionStatus)
        {
            case (int)MissionStatus.Complete:
                confirmBtn.SetActive(true);
                redPointObj.SetActive(true);
                Utility.GetComponent<Text>(confirmBtn, "Text").text = Localization.GetString("005000026");
                break;
            case (int)MissionStatus.Going:
                // Going shows the go button only when the mission has a destination.
                confirmBtn.SetActive(ShowGotoButton());
                redPointObj.SetActive(false);
                Utility.GetComponent<Text>(confirmBtn, "Text").text = Localization.GetString("016000008");
                break;
            case (int)MissionStatus.Received:
                confirmBtn.SetActive(true);
                redPointObj.SetActive(false);
                Utility.GetComponent<Text>(confirmBtn, "Text").text = Localization.GetString("019000053");
                break;
        }
    }
    private bool ShowGotoButton()
    {
        MasterClass.Mission_Data masterData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Mission_Data>>(ENUM.MasterData.mission_data)[missionKey];
        // A movetype of -1 means there is nowhere to go, so the button stays hidden.
        return (masterData.movetype == -1) != true;
    }
    #endregion SetButton
    #region SetProgress
    private void SetProgress()
    {
        MasterClass.Mission_Data masterData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Mission_Data>>(ENUM.MasterData.mission_data)[missionKey];
        int highestRank = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Arena_Mission_List().arena_rank;
        // show_volume selects either the filled bar with count text or the target and current rank
        // display; exactly one of them is active.
        progressObj.SetActive(masterData.show_volume);
        progressTextTypeObj.SetActive(!masterData.show_volume);
        if (masterData.show_volume == true)
        {
            // The fill is the value divided by the threshold; for example, 3 of 5 gives 0.6.
            progressFilledImage.fillAmount = Utility.LoadFloat(missionValue) / Utility.LoadFloat(masterData.threshold);
            Utility.GetComponent<Text>(progressObj, "Progress_Text").text = string.Format(Localization.GetString("025000045"), missionValue, masterData.threshold);
        }
        else
        {
            Utility.GetComponent<Text>(progressTextTypeObj, "TargetRank/Value_Text").text = masterData.threshold.ToString();
            // The current rank comes from the list-wide arena_rank, not from this mission's value.
            Utility.GetComponent<Text>(progressTextTypeObj, "NowRank/Value_Text").text = highestRank.ToString();
        }
    }
    #endregion SetProgress
    #region CreateRewardAndSetInfo
    private void CreateRewardAndSetInfo()
    {
        //清除先前的獎勵
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(REWARD_OBJ_TAG, m_RewardObjList);
        // Previous icons are despawned first so repeated refreshes do not stack entries, and the
        // info array is sized to the reward count.
        itemInfoArray = new CLASS.ItemInfo[MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Cmn_Reward_Data>>(ENUM.MasterData.cmn_reward_data)[missionKey].reward_list.Length];
        for (int cnt = 0; cnt < MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Cmn_Reward_Data>>(ENUM.MasterData.cmn_reward_data)[missionKey].reward_list.Length; cnt++)
        {
            MasterClass.Cmn_Reward_Data.Reward_List_Data rewardData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Cmn_Reward_Data>>(ENUM.MasterData.cmn_reward_data)[missionKey].reward_list[cnt];

            // Each ItemInfo has the same index as the icon spawned for it in this pass.
            itemInfoArray[cnt] = new CLASS.ItemInfo(rewardData.item_id, (ENUM.ItemOneSlotType)rewardData.type, rewardData.count, rewardData.lv);

            GameObject rewardObjectInList = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(REWARD_OBJ_TAG, rewardObj, m_RewardObjList);

            // Equip rewards allow a long press to show details, and only weapons and normal stones
            // also pass their level.
            if (rewardData.type == (int)ENUM.ItemOneSlotType.equip)
            {
                if (MonoBehaviourSingleton<DataManager>.Instance.GetItemType(rewardData.item_id) == (int)ENUM.ItemType.weapon || MonoBehaviourSingleton<DataManager>.Instance.GetItemType(rewardData.item_id) == (int)ENUM.ItemType.normal_stone)
                {
                    rewardObjectInList.GetComponent<Item_OneSlot>().SetInfo(rewardData.item_id, rewardData.count, rewardData.lv, (ENUM.ItemOneSlotType)rewardData.type).EnableLongPressShowItemDetail();
                }
                else
                {
                    rewardObjectInList.GetComponent<Item_OneSlot>().SetInfo(rewardData.item_id, rewardData.count, (ENUM.ItemOneSlotType)rewardData.type).EnableLongPressShowItemDetail();
                }
            }
            else
            {
                rewardObjectInList.GetComponent<Item_OneSlot>().SetInfo(rewardData.item_id, rewardData.count, (ENUM.ItemOneSlotType)rewardData.type);
            }
            // The icon is shown only after it is filled.
            rewardObjectInList.SetActive(true);
        }
    }
    #endregion CreateRewardAndSetInfo
    #endregion RefreshUI
}
