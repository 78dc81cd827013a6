/*
 * Renders the mission popup: two tabs, a list of mission slots in a scroll view, a slider kept in
 * step with that scroll, tab red points and a one-key claim button. SetUI loads master data,
 * caches tab sprites, colors and red point objects, builds the slot container and selects the
 * daily tab. It must run before UpdateMissionList, ChangeTab or CheckRedPoint use those caches.
 * The list, red points and button tint all read the last stored Mission_List response, keyed by
 * tab type. ResetUI tears this down and releases the master data, after which SetUI is needed
 * again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using ElneRo;
using MasterClass;

public class MissionView : MonoBehaviour
{
    public GameObject missionOneSlot_obj;
    private GameObject tmpDailyRedPoint_obj;
    private GameObject tmpAcheRedPoint_obj;
    public GameObject dailyTab_btn;
    public GameObject acheTab_btn;
    public GameObject oneKeyGet_btn;
    public GameObject close_btn;
    public ScrollRect missionScrollRect;
    public Slider slider;

    private IOne_Slot missionOneSlot_class;

    private Sprite tabOn_sprite;
    private Sprite tabOff_sprite;
    private Color tabLight_color;
    private Color tabDark_color;

    /// <summary>
    /// Master mission entries by id, used to pair each listed mission with its static data.
    /// </summary>
    Dictionary<string, Mission_Data> mission_data;

    /// <summary>
    /// Passed to every master data load in SetMasterData and later to ResetMasterData in ResetUI.
    /// </summary>
    List<ENUM.MasterData> reset_list = new List<ENUM.MasterData>();

    public void SetLocalization()
    {
        Utility.GetComponent<Text>(dailyTab_btn, "Btn_Text").text = Localization.GetString("019000049");
        Utility.GetComponent<Text>(acheTab_btn, "Btn_Text").text = Localization.GetString("019000050");
        Utility.GetComponent<Text>(oneKeyGet_btn, "Btn_Text").text = Localization.GetString("005000007");
    }

    private void SetMasterData()
    {
        Dictionary<string, Item_Data>       _itemDic        = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Item_Data>>(ENUM.MasterData.item_data, reset_list);
        Dictionary<string, Character_Data>  _characterDic   = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Character_Data>>(ENUM.MasterData.character_data, reset_list);
        Dictionary<string, Cmn_Reward_Data> _cmnRewardDic   = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Cmn_Reward_Data>>(ENUM.MasterData.cmn_reward_data, reset_list);
        mission_data                                        = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Mission_Data>>(ENUM.MasterData.mission_data, reset_list);
    }

    public void SetUI()
    {
        SetMasterData();
        SetTabUI();
        missionOneSlot_class = new IOne_Slot("MISSION_ITEM_TAG", missionOneSlot_obj);
        ChangeTab(CONST.Mission_Daily);

        missionScrollRect.onValueChanged.AddListener((Vector2 a) =>
        {
            ChangeScrollPos();
        });

        slider.onValueChanged.AddListener((float a) =>
        {
            ChangeSliderPos();
        });
    }

    private void SetTabUI()
    {
        tabOn_sprite = SpriteManager.Instance.LoadSprite(CONST.TAB_H_ON_SPRITE_NAME);
        tabOff_sprite = SpriteManager.Instance.LoadSprite(CONST.TAB_H_OFF_SPRITE_NAME);
        tabLight_color = Utility.HexToColor(CONST.TAB_ON_TEXT_COLOR);
        tabDark_color = Utility.HexToColor(CONST.TAB_OFF_TEXT_COLOR);
        tmpDailyRedPoint_obj = Utility.GetGameObject(dailyTab_btn, "RedPoint_Image");
        tmpAcheRedPoint_obj = Utility.GetGameObject(acheTab_btn, "RedPoint_Image");
    }

    /// <summary>
    /// Puts the list back at the top and the slider at 0, which matches the mapping in
    /// ChangeScrollPos.
    /// </summary>
    private void ScrollRect_Init()
    {
        missionScrollRect.verticalNormalizedPosition = 1;
        slider.value = 0;
        slider.gameObject.SetActive(true);
    }

    /// <summary>
    /// Slider and scroll position are inverses: scroll at the top (1) maps to slider 0, and scroll
    /// at 0.25 maps to slider 0.75. ChangeSliderPos applies the reverse mapping, so a round trip
    /// writes back the same value.
    /// </summary>
    public void ChangeScrollPos()
    {
        slider.value = 1 - missionScrollRect.verticalNormalizedPosition;
    }

    public void ChangeSliderPos()
    {
        missionScrollRect.verticalNormalizedPosition = 1 - slider.value;
    }

    public bool GetRedPointStatus(string _type)
    {
        // Any type other than daily reads the achievement tab's red point.
        return _type == CONST.Mission_Daily ? tmpDailyRedPoint_obj.activeSelf : tmpAcheRedPoint_obj.activeSelf;
    }

    public void UpdateMissionList(string _type)
    {
        // Clears the slots of the previous list before building the new one.
        missionOneSlot_class.OnDestroy();
        //建立好container，装载item
        int tmpIndex = 0;

        Dictionary<string, APIClass.Mission_List.Refresh_Type.Mission_Data> mDataDic = GameAPI.Instance.GetMission_List().refresh_type[_type].mission_data;
        foreach (string id in mDataDic.Keys)
        {
            // tempInfo is declared inside the loop, so each callback captures its own instance.
            // tmpIndex is shared, and each callback advances it to pick the next slot.
            CLASS.MissionInfo tempInfo = new CLASS.MissionInfo(id, _type);
            missionOneSlot_class.OnCreate(true, () =>
            {
                missionOneSlot_class.GetOneSlotComponent<Mission_OneSlot>(tmpIndex).SetMissionInfo(tempInfo, mission_data[tempInfo.id]);
                tmpIndex++;
            });
        }

        ScrollRect_Init();
    }

    public void ChangeTab(string type)
    {
        Utility.GetComponent<Image>(dailyTab_btn, "Btn_Image").sprite = (type == CONST.Mission_Daily) ? tabOn_sprite : tabOff_sprite;
        Utility.GetComponent<Text>(dailyTab_btn, "Btn_Text").color = (type == CONST.Mission_Daily) ? tabLight_color : tabDark_color;
        Utility.GetComponent<Image>(acheTab_btn, "Btn_Image").sprite = (type == CONST.Mission_Ache) ? tabOn_sprite : tabOff_sprite;
        Utility.GetComponent<Text>(acheTab_btn, "Btn_Text").color = (type == CONST.Mission_Ache) ? tabLight_color : tabDark_color;
    }

    public void CheckRedPoint()
    {
        // Both points start off and turn on only when some mission of that type has status 1.
        // Types other than daily and achievement are ignored.
        tmpDailyRedPoint_obj.SetActive(false);
        tmpAcheRedPoint_obj.SetActive(false);
        Dictionary<string, APIClass.Mission_List.Refresh_Type> rDic = GameAPI.Instance.GetMission_List().refresh_type;
        string _type;
        foreach (string key in rDic.Keys)
        {
            Dictionary<string, APIClass.Mission_List.Refresh_Type.Mission_Data> mDic = rDic[key].mission_data;
            _type = key;
            foreach (string m_key in mDic.Keys)
            {
                if (mDic[m_key].status == 1)
                {
                    if (_type == CONST.Mission_Daily)
                    {
                        tmpDailyRedPoint_obj.SetActive(_type == CONST.Mission_Daily);
                    }
                    else if (_type == CONST.Mission_Ache)
                    {
                        tmpAcheRedPoint_obj.SetActive(_type == CONST.Mission_Ache);
                    }
                }
            }
        }
    }

    public void CheckOnekeyBtn(string _type)
    {
        if (_type == CONST.Mission_Daily)
        {
            // White when the tab has a claimable mission and gray otherwise, matching the check
            // MissionControl makes before sending a claim-all request.
            Utility.SetColor(oneKeyGet_btn.transform, tmpDailyRedPoint_obj.activeSelf ? Color.white : Color.gray);
        }
        else if (_type == CONST.Mission_Ache)
        {
            Utility.SetColor(oneKeyGet_btn.transform, tmpAcheRedPoint_obj.activeSelf ? Color.white : Color.gray);
        }
    }

    public void ResetUI()
    {
        missionOneSlot_class.OnDestroy();
        tabOn_sprite = null;
        tabOff_sprite = null;
        slider.value = 0;
        slider.gameObject.SetActive(false);
        MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(reset_list);
        // mission_data stays empty until SetUI calls SetMasterData again.
        mission_data.Clear();
    }
}
