/*
 * Displays one guild member or one pending applicant as a row in a list. SetInfo must run first:
 * it looks up the record for the given player uid in either the member query or the application
 * query held by GameAPI, keeps that record and the uid, and fills the texts and leader icon. Later
 * calls rely on that stored state. UpdatePosition and GetPosition work on the member record. A
 * click on the option button hands the member flag, the uid and the row's numeric object name to
 * the shared Guild_Option panel.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;


public class Member_OneSlot : MonoBehaviour, IReset
{
    public CharacterFrame leaderIcon_image;
    public GameObject option_btn;
    public Text position_text;
    public Text vip_text;
    public Text name_text;
    public Text level_text;
    public Text power_text;
    public Text loginTime_text;

    public Guild_Option guildOption;


    /// <summary>
    /// SetInfo fills only one of these two records, chosen by isMember; the other keeps whatever an
    /// earlier call left in it.
    /// </summary>
    APIClass.System_Corps_Query_Member.Corps_Member_Data member_Data;
    APIClass.System_Corps_Application_Query.WaitingList_Data waiting_Data;
    bool isMember;
    string PlayerUID = string.Empty;

    private void Start()
    {
        EventListenerScroll.Get(option_btn).onClick = OnClickFunction;
    }

    public void SetInfo(bool isJoined, string uid)
    {
        string nName = string.Empty;
        string uID = string.Empty;
        int lv = 0;
        int star = 0;
        int qLv = 0;
        string vLv = string.Empty;
        string lvl = string.Empty;
        string power = string.Empty;
        long lTime = 0;

        isMember = isJoined;
        PlayerUID = uid;

        if(isMember)
        {
            member_Data  = GameAPI.Instance.GetSystem_Corps_Query_Member().corps_member[uid];
            nName = DataManager.Instance.GetNickName(member_Data.nickname);
            uID = member_Data.unit_id.ToString();
            lv = member_Data.unit_lv;
            star = member_Data.unit_star_lv;
            qLv = member_Data.unit_quality_lv;
            vLv = member_Data.vip_level.ToString();
            lvl = member_Data.level.ToString();
            lTime = member_Data.last_login;
        }
        else
        {
            waiting_Data = GameAPI.Instance.GetSystem_Corps_Application_Query().corps_application_query[uid];
            nName = DataManager.Instance.GetNickName(waiting_Data.nickname);
            uID = waiting_Data.unit_id.ToString();
            lv = waiting_Data.unit_lv;
            star = waiting_Data.unit_star_lv;
            qLv = waiting_Data.unit_quality_lv;
            vLv = waiting_Data.vip_level.ToString();
            lvl = waiting_Data.level.ToString();
            power = waiting_Data.team_power.ToString();
            lTime = waiting_Data.last_login;
        }


        name_text.text = nName;
        leaderIcon_image.SetInfo(uID, lv, star, qLv);
        vip_text.text = vLv;
        level_text.text = lvl;
        // Position is written only for members and team power only for applicants, so the text
        // that is not used keeps its earlier content.
        if(isMember)
        {
            position_text.text = GetMemberPosition(member_Data.position);
        }
        if(!isMember)
        {
            power_text.text = power;
        }

        loginTime_text.text = GetLoginTime(lTime);
    }

    string GetLoginTime(long time)
    {
        var lTime = Utility.ReturnTimestamp(time);
        // The offset is the time elapsed between the converted last-login timestamp and the local
        // clock.
        var offset = System.DateTime.Now.Subtract(lTime);

        // Picks the largest non-zero unit. An offset of 1 day 5 hours gives the day string with 1,
        // and 3 hours 40 minutes gives the hour string with 3. Anything under one minute falls
        // through to the fourth string.
        if (offset.Days > 0)
            return Localization.GetString("005000031", offset.Days);
        else if(offset.Hours > 0)
            return Localization.GetString("005000032", offset.Hours);
        else if(offset.Minutes > 0)
            return Localization.GetString("005000033", offset.Minutes);
        else
            return Localization.GetString("005000034", offset.Days);;
    }


    string GetMemberPosition(int pos)
    {
        switch (pos)
        {
            case 1: // 團長
                return Localization.GetString("024000101");
            case 2: // 副團長
                return Localization.GetString("024000092");
            case 3: // 團員(替補)
                return Localization.GetString("024000093");
            case 4: // 團員
                return Localization.GetString("024000094");
        }

        // Any code outside 1 to 4 returns this fixed literal instead of a localized string.
        return "外星人";
    }

    /// <summary>
    /// 直接傳入後端給的數字 
    /// 
    /// 1 : 團長
    /// 2 : 副團長
    /// 3 : 替補團員
    /// 4 : 團員
    /// </summary>
    public void UpdatePosition(int pos)
    {
        // Stores the new code so later GetPosition calls return it. This only makes sense for rows
        // filled as members, since member_Data is set only in the member branch of SetInfo.
        member_Data.position = pos;
        position_text.text = GetMemberPosition(pos);
    }

    /// <summary>
    /// 取得儲存本人身份的數字
    /// </summary>
    public int GetPosition()
    {
        return member_Data.position;
    }

    public void SetSelect(GameObject effect_obj)
    {
        // Moves the highlight into this row, centres it and resets its scale. Sibling index 0 puts
        // it first among the children, so Unity UI draws it behind the row's other elements.
        effect_obj.transform.SetParent(transform);
        effect_obj.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        effect_obj.transform.localScale = Vector3.one;
        effect_obj.transform.SetSiblingIndex(0);
    }

    public void Reset()
    {
        leaderIcon_image.Reset();
    }



    /// <summary>
    /// 按下個介紹欄位時
    /// </summary>
    void OnClickFunction(GameObject btn)
    {
        if(btn == option_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);

            // The row's GameObject name must parse as an integer, which is passed as the third
            // argument; int.Parse throws if it does not.
            guildOption.SetInfo(isMember,PlayerUID,int.Parse(gameObject.name));
            guildOption.SetPosition(option_btn.transform);

        }
    }
}
