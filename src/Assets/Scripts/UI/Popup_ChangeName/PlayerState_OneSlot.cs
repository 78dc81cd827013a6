/*
 * Fills one row of the player info display: an icon, and a localized title followed by a value for
 * one of five stats chosen by the integer in the first argument. SetPlayerStateInfo fetches the
 * cached user info first. The icon, title and value lookups then switch on the same type, and the
 * value lookup reads that user info.
 */
using ENUM;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerState_OneSlot : MonoBehaviour, ElneRo.IReset
{
    public Image icon_image;
    public Text state_text;

    /// <summary>
    /// Set by SetPlayerStateInfo before GetStateValue and GetStageName read it.
    /// </summary>
    APIClass.Player_User_Info userInfo;
    /// <summary>
    /// Integer codes are Lv 0, UID 1, Power 2, Guild 3, Story 4; any other value falls to the
    /// default cases and yields an empty icon name, title and value.
    /// </summary>
    enum State_Type
    {
        Null = -1,
        Lv = 0,
        UID,
        Power,
        Guild,
        Story
    };

    #region Set
    //Par: [0] type
    public void SetPlayerStateInfo(params object[] _data)
    {
        // The integer is cast straight to State_Type, so 2 selects Power and 7 gives an unnamed
        // value that shows empty texts.
        var type = (State_Type)ElneRo.Utility.LoadInt(_data[0], 0);
        userInfo = ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_User_Info();
        icon_image.sprite = ElneRo.MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(GetStateIconByType(type));
        state_text.text = GetStateTitle(type) + GetStateValue(type);
    }

    private string GetStateIconByType(State_Type type)
    {
        switch (type)
        {
            case State_Type.Lv:
                return "remaining_icon_fightingValue06";
            case State_Type.UID:
                return "remaining_icon_fightingValue03";
            case State_Type.Power:
                return "member_icon_fightingValue_0";
            case State_Type.Guild:
                return "remaining_icon_fightingValue01";
            case State_Type.Story:
                return "remaining_icon_fightingValue04";
            default:
                return string.Empty;
        }
    }

    private string GetStateTitle(State_Type type)
    {
        switch (type)
        {
            case State_Type.Lv:
                return ElneRo.Localization.GetString("021000002");
            case State_Type.UID:
                return ElneRo.Localization.GetString("032000008");
            case State_Type.Power:
                return ElneRo.Localization.GetString("021000017");
            case State_Type.Guild:
                return ElneRo.Localization.GetString("021000003");
            case State_Type.Story:
                return ElneRo.Localization.GetString("021000004");
            default:
                return string.Empty;
        }
    }
    private string GetStateValue(State_Type type)
    {
        switch (type)
        {
            case State_Type.Lv:
                return userInfo.userinfo_data.level.ToString();
            case State_Type.UID:
		        return ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.PlatformID;
            case State_Type.Power:
                return userInfo.userinfo_data.unit_total_power.ToString();
            case State_Type.Guild:
                // A guild name equal to the empty string shows a localized placeholder instead.
                return (userInfo.userinfo_data.guild_name == string.Empty) ? ElneRo.Localization.GetString("021000015") : userInfo.userinfo_data.guild_name;
            case State_Type.Story:
                return GetStageName();
            default:
                return string.Empty;
        }
    }

    private string GetStageName()
    {
        var stageData = ElneRo.MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Stage_Data>>(MasterData.stage_data, null);
        // With no main stage recorded the key falls back to main_0101, and both name and subtitle
        // are read from that entry.
        var index = (userInfo.userinfo_data.main_stage == string.Empty) ? "main_0101" : userInfo.userinfo_data.main_stage;
        var nameStr = stageData[index].name;
        var subTitle = stageData[index].sub_title;
        var storyStr = string.Empty;

        // Only stages of the Normal area type get the extra prefix string before the stage name
        // and subtitle.
        if (ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetStageAreaType(index) == AreaType.Normal)
        {
            storyStr = ElneRo.Localization.GetString("010000047");
        }
        return (storyStr + ElneRo.Localization.GetString(nameStr) + " " + ElneRo.Localization.GetString(subTitle));
    }
    #endregion

    /// <summary>
    /// Empty implementation of the IReset member; userInfo is simply overwritten by the next
    /// SetPlayerStateInfo call.
    /// </summary>
    public void Reset()
    {
        
    }
}
