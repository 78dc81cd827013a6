/*
 * A confirmation popup for handing several gift materials to one unit at once to raise its
 * intimacy level. SetInfo stores the unit id, the levels before and after, the resulting exp and
 * the gift count per material slot. In then loads the master tables, fills the material slots and
 * the exp bar, and wires the buttons. On confirm, the batch request is sent; if it succeeds, the
 * popup closes, the returned level and exp are written into the player's unit data, and the
 * Relationship popup is given the old and new levels.
 */
using System.Collections.Generic;
using ElneRo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Popup_RelationOneClick : GamePanel
{
    #region public
    public GameObject material;    
    public GameObject confirm_btn;    
    public GameObject close_btn;
    public Text before_lv_text;
    public Text after_lv_text;
    public Text exp_bar_text;
    public Text title_text;
    public Text msg_text;
    public Image exp_image;
    #endregion

    #region private
    public readonly string  MATERIAL_TAGS = "Materials";

    private List<GameObject> m_Material_List = new List<GameObject>();
    /// <summary>
    /// Maps a character's talent value to the multiplier on each level's exp threshold, so talent
    /// 13 triples it; only talents 11 to 14 have an entry.
    /// </summary>
    private readonly Dictionary<int, float> TALENTOFMAGNIFICATION = new Dictionary<int, float>()
    {
        { 11, 1 },
        { 12, 2 },
        { 13, 3 },
        { 14, 4 }
    };

    private Dictionary<string, MasterClass.Char_Intimacy_Data> char_intimacy_data = null;
    private Dictionary<string, MasterClass.Intimacy_Lv_Data> intimacy_lv_data = null;
    private Dictionary<string, MasterClass.Character_Data> character_data = null;
    private MasterClass.Game_Settings_Table_Data game_settings;
    List<ENUM.MasterData> resetList = new List<ENUM.MasterData>();

    private string unit_id;
    private int before_lv;
    private int after_lv;
    private float after_exp;
    /// <summary>
    /// Parallel to the unit's material_list: entry i is how many of material i are given.
    /// </summary>
    private int[] gift_nums = new int[3];
    private float talent_magnification;
    #endregion

    public override void SetInfo(params object[] _data)
    {
        unit_id         = ElneRo.Utility.LoadString(_data[0], string.Empty);
        before_lv       = ElneRo.Utility.LoadInt(_data[1], 0);
        after_lv        = ElneRo.Utility.LoadInt(_data[2], 0);
        after_exp       = ElneRo.Utility.LoadFloat(_data[3], 0.0f);
        // The caller's array replaces the default one and must have at least as many entries as
        // the unit's material_list.
        gift_nums       = (int[])_data[4];
    }
    
    void Start()
    {

    }

    public override void In()
    {
        // resetList goes along with every fetch here and is later handed to ResetMasterData in
        // Out.
        char_intimacy_data =
            MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Char_Intimacy_Data>>(ENUM.MasterData.char_intimacy_data, resetList);

        intimacy_lv_data =
            MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Intimacy_Lv_Data>>(ENUM.MasterData.intimacy_lv_data, resetList);

        character_data =
            MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Character_Data>>(ENUM.MasterData.character_data, resetList);

        game_settings =
            MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<MasterClass.Game_Settings_Table_Data>(ENUM.MasterData.game_settings_table_data, resetList);

        // Must run after the four fetches above, since it reads every one of those tables.
        SetCheckPanel();
        RegisterBtnEvent();
        base.In();
    }

    protected override void OnOut()
    {   
        // Returns the slots spawned in SetCheckPanel to the pool, using the same tag and list.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(MATERIAL_TAGS, m_Material_List);
    }

    public override void Out(UnityAction action)
    {
        MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(resetList);
        base.Out(action);
    }

    private void RegisterBtnEvent()
    {
        EventListener.Get(confirm_btn).onClick   = OnClickFunction;
        EventListener.Get(close_btn).onClick    = OnClickFunction;
    }

    private void OnClickFunction(GameObject obj)
    {
        // Only the close button gets the close sound; any other button plays the common one.
        string se_type = (obj == close_btn) ? CONST.SE_Close : CONST.SE_Common;
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(se_type);

        if (obj == confirm_btn)
        {
            OnUnitIntimacyBatchUp();
        }
        else if (obj == close_btn)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.RelationOneClick);
        }
    }

    #region 排版
    void SetCheckPanel()
    {
        // One pass per material slot of the unit; slots with a count of zero get no item object.
        for(int i = 0; i < char_intimacy_data[unit_id].material_list.Length; i++)
        {
            if (gift_nums[i] != 0)
            {
                GameObject obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(MATERIAL_TAGS, material, m_Material_List);
                obj.GetComponent<Item_OneSlot>().SetInfo(char_intimacy_data[unit_id].material_list[i], gift_nums[i], ENUM.ItemOneSlotType.Item, null);
                obj.SetActive(true);
            }
        }

        talent_magnification = TALENTOFMAGNIFICATION[character_data[unit_id].talent];

        // Below the maximum level the bar's target is the next level's exp; at or above it, the
        // current level's exp is used. With after_lv 5 and a maximum of 10, the key is "6".
        int after_max_exp = (after_lv >= game_settings.role_level_max) ? intimacy_lv_data[after_lv.ToString()].exp : intimacy_lv_data[(after_lv + 1).ToString()].exp; 
        // The threshold is scaled by talent, so after_exp 120 against a threshold of 100 at talent
        // 12 shows "120/200".
        exp_bar_text.text = after_exp + "/" + (after_max_exp * talent_magnification);
        before_lv_text.text = before_lv.ToString();
        after_lv_text.text = after_lv.ToString();
        // Same scaled threshold as the text, so the example above fills the bar to 0.6.
        exp_image.fillAmount = after_exp / (after_max_exp * talent_magnification);
        title_text.text = ElneRo.Localization.GetString("036000155");
        msg_text.text = ElneRo.Localization.GetString("036000156");
        ElneRo.Utility.GetComponent<Text>(close_btn, "Text").text = ElneRo.Localization.GetString("005000037");
        ElneRo.Utility.GetComponent<Text>(confirm_btn, "Text").text = ElneRo.Localization.GetString("016000005");
    }
    #endregion

    #region API
    private void OnUnitIntimacyBatchUp()
    {
        // The unit id string is parsed to an int, and the same gift counts shown in the panel are
        // sent.
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Unit_Intimacy_Batch_Up(ElneRo.Utility.LoadInt(unit_id, 0), gift_nums, (isSuccess, errorCode, userData) =>
        {
            if (isSuccess)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.RelationOneClick);
                // The server's result is read back from GameAPI only after a successful call.
                int favorite_lv     = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit_Intimacy_Batch_Up().favorite_lv;
                int favorite_exp    = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit_Intimacy_Batch_Up().favorite_exp;
                MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[unit_id].favorite_lv = favorite_lv;
                MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[unit_id].favorite_exp = favorite_exp;
                // before_lv comes from SetInfo, so the Relationship popup compares the level from
                // before this batch with the level the server returned.
                MonoBehaviourSingleton<PanelManager>.Instance.GetPopPanelScript<Popup_Relationship>(ENUM.PopPanelType.Relationship).OneClickCheckLv(before_lv, favorite_lv);
            } 
        }, true, null);
    }
    #endregion
}
