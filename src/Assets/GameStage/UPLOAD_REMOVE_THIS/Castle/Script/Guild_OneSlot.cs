/*
 * Renders one entry of a guild list. SetGuildInfo caches the record, fills the name, member count
 * and level, marks a full guild in red with an outline, then SetState picks the status text. Reset
 * restores default colours and hides the join level, so a reused slot does not keep the previous
 * guild's styling. SetSelect moves a shared highlight object under this slot.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using APIClass;


/// <summary>
/// Guild一個slot
/// </summary>
public class Guild_OneSlot : MonoBehaviour , IReset
{
    private APIClass.System_Corps_Query.CorpsList_Data guildData;

    public Text name_text, member_text, state_text, level_text, joinLevel_text;
    private int maxGuildMember;

    /// <summary>
    /// Maps ENUM.GuildSetting names to localization keys and is filled once by KeyListInit.
    /// </summary>
    private Dictionary<string, string> keyList = new Dictionary<string, string>();

    //文字顏色
    private string textColorOriginal = "3e210d";
    private string textColorRed = "ff3000";
    private string textColorGreen = "97ee00";

    #region Function

    //被選擇時動畫
    public void SetSelect(GameObject effect_obj)
    {
        // Reparents the shared effect, centres it and resets its scale. It becomes the first child
        // so it draws behind the slot's texts.
        effect_obj.transform.SetParent(transform);
        effect_obj.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        effect_obj.transform.localScale = Vector3.one;
        effect_obj.transform.SetSiblingIndex(0); //設為子項元件第一個
    }

    #region 取得文字資訊
    private ENUM.GuildSetting GetGuildSetting()
    {
        return (ENUM.GuildSetting) guildData.corps_type;
    }

    private ENUM.GuildState GetStateType()
    {
        return (ENUM.GuildState) guildData.application_type;
    }
    #endregion

    #region 元件格式
    private void Init()
    {
        joinLevel_text.gameObject.SetActive(false);

        //讓滿位字樣恢復原色 
        member_text.color = Utility.HexToColor(textColorOriginal);
        member_text.GetComponent<BetterOutline>().enabled = false;

        //讓狀態字樣恢復原色
        state_text.color = Utility.HexToColor(textColorOriginal);
        state_text.GetComponent<BetterOutline>().enabled = false;
    }

    //狀態字樣
    private void SetState()
    {        
        // Null, Joined and Leave show the guild's join setting. Waiting and Refuse show coloured,
        // outlined request text.
        switch (GetStateType())
        {
            case ENUM.GuildState.Null:
            case ENUM.GuildState.Joined:
            case ENUM.GuildState.Leave:
                SetGuildType();
                break;

            case ENUM.GuildState.Waiting:               
                SetStateText("024000018", textColorGreen);
                break;
            case ENUM.GuildState.Refuse:
                SetStateText("024000095", textColorRed);
                break;  
        }
    }

    //公會設定
    private void SetGuildType()
    {
        // The lookup uses the enum name, so a setting without a keyList entry throws
        // KeyNotFoundException.
        state_text.text = Localization.GetString(keyList[GetGuildSetting().ToString()]);

        if (GetGuildSetting() == ENUM.GuildSetting.CanJoin)
        {
            joinLevel_text.gameObject.SetActive(true);
            joinLevel_text.text = Localization.GetString("024000006", guildData.level_limit);
        }
        else
            joinLevel_text.gameObject.SetActive(false);
    }

    #endregion

    private void SetStateText( string txtKey , string color )
    {                
        state_text.text = Localization.GetString(txtKey);

        state_text.color = Utility.HexToColor(color);
        state_text.GetComponent<BetterOutline>().enabled = true;

    }

    #endregion

    private void KeyListInit()
    {
        // The count guard avoids duplicate-key exceptions when SetGuildInfo runs again on the same
        // slot.
        if (keyList.Count <= 0)
        {
            keyList.Add("CanJoin", "024000010");
            keyList.Add("Free", "024000011");
            keyList.Add("CanNotJoin", "024000005");
        }
    }

    //外部設定
    public void SetGuildInfo(APIClass.System_Corps_Query.CorpsList_Data data)
    {
        KeyListInit();
        
        guildData = data;
        maxGuildMember = data.max_persons;

        name_text.text = data.corps_name;
        member_text.text = data.persons + " / " + maxGuildMember;
        level_text.text = data.corps_level.ToString();
        //是否顯示為滿位
        if (data.persons == maxGuildMember)
        {
            // Only an exact persons == max match is marked. Nothing here resets the colour, so
            // Reset has to run before reuse.
            member_text.color = Utility.HexToColor(textColorRed);
            member_text.GetComponent<BetterOutline>().enabled = true;           
        }        
        SetState();
    }

    public void Reset()
    {
        Init();
    }
}
