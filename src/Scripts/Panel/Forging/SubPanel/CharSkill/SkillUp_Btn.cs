/*
 * Drives one skill row on the character forging screen. SetInfo reads the selected character's
 * level for this skill slot, then shows either a locked row with unlock hints or the level, use
 * cost and next-level gold cost. A click on the upgrade button must pass the gold, character-level
 * and skill-point checks before SkillUp sends a request for that one skill. On success,
 * OnPlayerUnitSkillUp raises the local level, spends a skill point, extends the skill-point timer,
 * redraws the row and refreshes the sibling panels. main must be set and SetInfo called before any
 * click, because char_ID, skill_lv and goldCost are cached there.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class SkillUp_Btn : MonoBehaviour
{
    /// <summary>
    /// Owning forging panel; it supplies the selected character ID, the master tables and the
    /// charSkillUp and charInfo sub-panels that this row reads and refreshes.
    /// </summary>
    public Forging_Main main;

    [Header("技能名稱字樣")]
    public Text name_text;
    [Header("技能文字提示1")]
    public Text tipBot_text;
    [Header("技能文字提示2")]
    public Text tipTop_text;
    [Header("升級所需金額")]
    public Text goldCost_text;
    [Header("等級欄位")]
    public GameObject skillLevel_Obj;
    [Header("技能圖片")]
    public Image skill_image;
    [Header("技能資訊按鈕")]
    public GameObject skill_info;
    [Header("技能未解鎖")]
    public GameObject unLock_obj;
    [Header("升級按鈕")]
    public GameObject up_btn;
    /// <summary>
    ///技能資料
    /// </summary>
    public MasterClass.Skill_Data skill_data;
    //第幾個技能
    private int skill_index;
    //升級需求的金錢
    private int goldCost;
    //技能等級
    private int skill_lv;

    /// <summary>
    /// Shown only while the skill is locked; the two fields after it are shown only once it is
    /// unlocked.
    /// </summary>
    public GameObject lock_obj;
    public GameObject costRect_Obj;
    public Text skillUseCost_Text;
    //角色ID
    string char_ID;

    private void Start()
    {
        // Both buttons share one handler, which tells them apart by the GameObject it receives.
        EventListener.Get(up_btn).onClick += OnClickFunction;
        EventListener.Get(skill_info).onClick += OnClickFunction;
    }

    /// <summary>
    /// index is the skill slot; the same index picks the name and icon from
    /// main.charSkillUp.skill_data and the level from the unit's skill_info.
    /// </summary>
    public void SetInfo(int index)
    {
        char_ID = main.char_id;
        skill_index = index;
        name_text.text = Localization.GetString(main.master_Skill[main.charSkillUp.skill_data[skill_index]].name);
        // A level of 0 means the skill is not unlocked yet; this cached value also sets the
        // next-level gold cost and the level check on click.
        skill_lv = GameAPI.Instance.GetPlayer_Unit().unit_data[char_ID].skill_info[skill_index];
        skill_image.sprite = SpriteManager.Instance.LoadSprite(main.master_Skill[main.charSkillUp.skill_data[skill_index]].skill_icon);

        // 如果沒解鎖
        if (skill_lv == 0)
        {
            tipBot_text.gameObject.SetActive(true);
            // Each slot formats the unlock hint with its own number; a slot outside 0 to 4 leaves
            // the previous hint text in place.
            switch (skill_index)
            {
                case 0:
                    tipBot_text.text = Localization.GetString("036000059", 1);
                    break;
                case 1:
                    tipBot_text.text = Localization.GetString("036000059", 2);
                    break;
                case 2:
                    tipBot_text.text = Localization.GetString("036000059", 1);
                    break; 
                case 3:
                    tipBot_text.text = Localization.GetString("036000059", 3);
                    break; 
                case 4:
                    tipBot_text.text = Localization.GetString("036000059", 4);
                    break;
            }
            tipTop_text.gameObject.SetActive(true);
            tipTop_text.text = Localization.GetString("036000058");
            Utility.SetColor(skill_info.transform, Color.gray);
            lock_obj.SetActive(true);

            // Cost and upgrade controls are hidden, so a locked skill cannot be upgraded from this
            // row.
            costRect_Obj.SetActive(false);
            skillUseCost_Text.gameObject.SetActive(false);
            up_btn.SetActive(false);
            skillLevel_Obj.SetActive(false);

        }
        else
        {
            tipTop_text.gameObject.SetActive(false);
            tipBot_text.gameObject.SetActive(false);
            Utility.SetColor(skill_info.transform, new Color(1, 1, 1));
            lock_obj.SetActive(false);

            costRect_Obj.SetActive(true);
            skillUseCost_Text.gameObject.SetActive(true);
            string effect_id = string.Empty;
            // If the skill has no effect IDs, costType stays 0 and the use-cost text is hidden
            // below.
            int costType = 0;
            // The use cost is looked up through DataManager's skill list for the character, not
            // through main.charSkillUp.skill_data, which the name and icon use.
            var GetCharacterSkill = DataManager.Instance.GetCharacterSkill(char_ID);
            if (main.master_Skill[GetCharacterSkill[skill_index]].skill_effect_id != null &&
                main.master_Skill[GetCharacterSkill[skill_index]].skill_effect_id.Length > 0)
            {
                // Only the first effect decides the cost type and amount.
                effect_id = main.master_Skill[GetCharacterSkill[skill_index]].skill_effect_id[0];
                costType = main.master_Effect[effect_id].cost_type;
            }
            // Types 1 and 2 format skill_cost with two different localized strings; any other type
            // leaves the text visible but unchanged.
            switch (costType)
            {
                case 0:
                    skillUseCost_Text.gameObject.SetActive(false);
                    break;
                case 1:
                    skillUseCost_Text.text = Localization.GetString("036000067", main.master_Effect[effect_id].skill_cost);
                    break;
                case 2:
                    skillUseCost_Text.text = Localization.GetString("036000068", main.master_Effect[effect_id].skill_cost);
                    break;
            }

            // The cost comes from the row for the next level, keyed as a string, in this slot's
            // column, scaled by talent/10 and rounded up. For example, a cost of 155 with talent 7
            // gives 108.5, which becomes 109.
            switch (skill_index)
            {
                case 0:
                    goldCost = Mathf.CeilToInt(main.master_SkillLevel[(skill_lv + 1).ToString()].gold_cost_sk0 * main.master_Character[char_ID].talent / 10f);
                    goldCost_text.text = goldCost.ToString();
                    break;
                case 1:
                    goldCost = Mathf.CeilToInt(main.master_SkillLevel[(skill_lv + 1).ToString()].gold_cost_sk1 * main.master_Character[char_ID].talent / 10f);
                    goldCost_text.text = goldCost.ToString();
                    break;
                case 2:
                    goldCost = Mathf.CeilToInt(main.master_SkillLevel[(skill_lv + 1).ToString()].gold_cost_sk2 * main.master_Character[char_ID].talent / 10f);
                    goldCost_text.text = goldCost.ToString();
                    break;
                case 3:
                    goldCost = Mathf.CeilToInt(main.master_SkillLevel[(skill_lv + 1).ToString()].gold_cost_sk3 * main.master_Character[char_ID].talent / 10f);
                    goldCost_text.text = goldCost.ToString();
                    break;
                case 4:
                    goldCost = Mathf.CeilToInt(main.master_SkillLevel[(skill_lv + 1).ToString()].gold_cost_sk4 * main.master_Character[char_ID].talent / 10f);
                    goldCost_text.text = goldCost.ToString();
                    break;
            }

            up_btn.SetActive(true);
            skillLevel_Obj.SetActive(true);

            // The level title and value are separate Text children that are found by name under
            // skillLevel_Obj.
            Utility.GetComponent<Text>(skillLevel_Obj, "SkillLevelTitle_Text").text = Localization.GetString("033000004");
            Utility.GetComponent<Text>(skillLevel_Obj, "SkillLevel_Text").text = skill_lv.ToString();
        }

    }
    /// <summary>
    /// 提升技能
    /// </summary>
    private void SkillUp()
    {
        // The request maps the character ID to a seven-slot array of increments in which only this
        // skill's slot is 1. For skill_index 3 that is [0,0,0,1,0,0,0].
        Dictionary<string, int[]> request_body = new Dictionary<string, int[]>();
        int[] skill = new int[7];
        skill[skill_index]++;
        request_body.Add(main.char_id.ToString(), skill);
        GameAPI.Instance.Player_Unit_Skill_Up(request_body, OnPlayerUnitSkillUp);
    }
    /// <summary>
    /// 檢查失敗提示
    /// </summary>
    private void ShowErrorMessage()
    {
        // Applies the same three checks in the same order as the upgrade click and reports only
        // the first one that fails.
        if (GameAPI.Instance.GetPlayer_Me().user_data.gold < goldCost)
            MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("1009"), 1.0f);
        else if (GameAPI.Instance.GetPlayer_Unit().unit_data[main.char_id].lv <= skill_lv)
            MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000022"), 1.0f);
        else if (GameAPI.Instance.GetPlayer_Me().user_data.skill_point <= 0)
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.BuySkillPoint);
    }

    private void OnClickFunction(GameObject btn)
    {
        AudioManager.Instance.PlayEffect(CONST.SE_Common);
        // The info button opens the SkillInfo popup with the cached level, skill_data and
        // character ID; the popup data is set before the popup is shown.
        if (btn == skill_info)
        {
            PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.SkillInfo, new object[] { skill_lv, skill_data, char_ID });
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.SkillInfo);
        }
        else
        {
            // 金元不足
            if (GameAPI.Instance.GetPlayer_Me().user_data.gold < goldCost)
            {
                PanelManager.Instance.ShowToastMessage(Localization.GetString("1009"), 1.0f);
                return;
            }

            // 角色等級不足
            if (GameAPI.Instance.GetPlayer_Unit().unit_data[char_ID].lv <= skill_lv)
            {
                PanelManager.Instance.ShowToastMessage(Localization.GetString("015000022"), 1.0f);
                return;
            }

            // 技能點數不足
            if (GameAPI.Instance.GetPlayer_Me().user_data.skill_point <= 0)
            {
                PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.BuySkillPoint);
                return;
            }

            SkillUp();
        }
    }

    /// <summary>
    /// Failure is ignored; all local updates happen only on success.
    /// </summary>
    private void OnPlayerUnitSkillUp(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            // Power is read before any local data changes, so the gain shown later is the new
            // power minus this value.
            var getCharPower = CharacterStatManager.Instance.GetPower(main.char_id);

            // The local unit cache is raised by hand rather than fetched again.
            GameAPI.Instance.GetPlayer_Unit().unit_data[char_ID].skill_info[skill_index]++;
            skill_lv = GameAPI.Instance.GetPlayer_Unit().unit_data[char_ID].skill_info[skill_index];

            #region 升級覺醒技Exp顯示相同
            // For slot 2, when the awake check holds, the Exp slot is given the same level so both
            // show one value.
            if(skill_index == 2)
            {
                if(DataManager.Instance.IsCharacterSkillAwake(char_ID))
                {
                    GameAPI.Instance.GetPlayer_Unit().unit_data[char_ID].skill_info[(int)ENUM.CharacterSkill.Exp] = skill_lv;
                }
            }
            #endregion

            main.charSkillUp.SetSkillInfo(skill_index);
            main.charSkillUp.ShowLevelUp(skill_image.gameObject, gameObject);

            // The skill point is spent locally, and then SetInfo recomputes the gold cost for the
            // new level.
            GameAPI.Instance.GetPlayer_Me().user_data.skill_point--;
            SetInfo(skill_index);

            // The countdown grows by the current VIP level's sp_cd_time, truncated to int by the
            // cast.
            GameAPI.Instance.GetPlayer_Me().user_data.skill_point_countdown += (int)main.master_VipData[GameAPI.Instance.GetPlayer_Me().user_data.vip_level.ToString()].sp_cd_time;

            //開始倒數計時, 若計時器原本就存在則會先將原本的計時器刪除
            Utility.ScheduleTimer(CONST.SPTIMEKEY, GameAPI.Instance.GetPlayer_Me().user_data.skill_point_countdown);

            // The popup shows the power read after ShouldCheckPower minus the value captured
            // before the upgrade; the final 2 is passed through as is.
            CharacterStatManager.Instance.ShouldCheckPower(main.char_id);
            PanelManager.Instance.GetPanelScript<Forging_Main>(ENUM.GamePanelType.Forging, ENUM.PanelType.Main).ShowPowerUpShow(getCharPower, CharacterStatManager.Instance.GetPower(main.char_id) - getCharPower, 2);

            // Refreshes the skill panel, character info and every character's red-dot state, since
            // the spent gold and points can affect all of them.
            main.charSkillUp.SetInfo();
            main.charInfo.SetCharInfo();
            PanelManager.Instance.GetPanelScript<Member_Bot>(ENUM.GamePanelType.Forging, ENUM.PanelType.Bottom).RefreshAllCharsRedPoint();
        }
    }

    /// <summary>
    /// On success, redraws this row and the skill panel; failure is ignored.
    /// </summary>
    private void OnPlayerMe(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            SetInfo(skill_index);
            main.charSkillUp.SetInfo();
        }
    }
}
