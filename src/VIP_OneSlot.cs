/*
 * Shows one VIP pack for a given level: its title, prices, perk lines and reward icons, all read
 * from the vip_pack_data, vip_data and vip_info_data tables, with pooled objects tracked in two
 * lists. SetButtonState enables buying only when the player's VIP level reaches the slot's level
 * and the pack is not yet bought, and caches that result in m_CanClick. A click checks quartz,
 * asks for confirmation and sends the purchase; on success the bought flag is set in the cached
 * query, the button is refreshed and IAP_Main is told. Reset returns the pooled objects.
 */
using UnityEngine;
using UnityEngine.UI;
using MasterClass;
using ElneRo;
using ENUM;
using System.Collections.Generic;

public class VIP_OneSlot : MonoBehaviour, ElneRo.IReset
{
    private IAP_Main main;

    public Text title_Text;
    public GameObject content_Obj;
    public Text name_Text;
    public GameObject oldPrice_Obj;
    public GameObject nowPrice_Obj;
    public GameObject reward_Obj;
    public GameObject buy_Obj;
    public GameObject scrollRect_Obj;

    private int m_Level = 0;
    private int m_Price = 0;
    public List<GameObject> m_RewardObjList = new List<GameObject>();

    private List<GameObject> m_ContentObjList = new List<GameObject>();

    /// <summary>
    /// Pool keys used both for spawning in SetInfo and for despawning in Reset, so each list must
    /// go back under the same name it was spawned with.
    /// </summary>
    private readonly string REWARD_OBJ_NAME = "VIP_OneSlot_REWARD_OBJ";
    private readonly string CONTENT_OBJ_NAME = "VIP_OneSlot_CONTENT_OBJ";

    /// <summary>
    /// Mirrors the buy button's interactable state. OnClick checks this flag because clicks come
    /// through EventListenerScroll rather than the Button itself.
    /// </summary>
    private bool m_CanClick = false;

    private void Start()
    {        
        // Both objects route to OnClick, but only clicks on buy_Obj act; clicks on the scroll area
        // fall through.
        EventListenerScroll.Get(buy_Obj).onClick = OnClick;
        EventListenerScroll.Get(scrollRect_Obj).onClick = OnClick;
    }

    public void SetInfo(int level, IAP_Main _main) 
    {
        Dictionary<string, Item_Data> itemDataDic = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Item_Data>>(ENUM.MasterData.item_data);

        main = _main;
        // Only the reward objects from an earlier call are returned here. Perk lines are returned
        // only in Reset, so Reset should run before SetInfo is reused on this slot.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(REWARD_OBJ_NAME, m_RewardObjList);

        var dataDic_1 = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Vip_Pack_Data>>(ENUM.MasterData.vip_pack_data);
        var dataDic_2 = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Vip_Data>>(ENUM.MasterData.vip_data);

        // Both rows are looked up by the level as a string, e.g. level 3 uses key "3". A level
        // missing from either table throws KeyNotFoundException.
        Vip_Pack_Data data_1 = dataDic_1[level.ToString()];
        Vip_Data data_2 = dataDic_2[level.ToString()];

        // The "00" format pads the level to two digits, e.g. 3 becomes "03" and 12 stays "12".
        title_Text.text = Localization.GetString("001000026") + " " + level.ToString("00");
        name_Text.text = Localization.GetString("001000025") + " " + level.ToString("00") + " " + Localization.GetString("001000022"); ;

        m_Level = level;
        m_Price = data_1.price;

        // "N0" prints a whole number with culture group separators, e.g. 12000 becomes "12,000"
        // under an English culture.
        MonoBehaviourSingleton<ObjValueManager>.Instance.SetText(oldPrice_Obj, Localization.GetString("001000018"), data_1.o_price.ToString("N0"));        
        MonoBehaviourSingleton<ObjValueManager>.Instance.SetText(nowPrice_Obj, Localization.GetString("001000019"),  data_1.price.ToString("N0"));

        SetButtonState();
        
        for (int i = 0; i < data_1.v_func_id.Length; i++)
        {
            GameObject obj_1 = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(CONTENT_OBJ_NAME, content_Obj, m_ContentObjList);

            string func_Id = data_1.v_func_id[i];
            Vip_Info_Data data_3 = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Vip_Info_Data>>(ENUM.MasterData.vip_info_data)[func_Id];

            string value = string.Empty;
            // These four parameters have texts with no number in them. Every other perk formats
            // its text with the int read from the vip_data row field named by param_id.
            if (data_3.param_id == "arena_skip_battle" ||
                data_3.param_id == "stage_raid_count" ||
                data_3.param_id == "elite_raid_count" ||
                data_3.param_id == "char_lv_btn")
            {
                value = Localization.GetString(data_3.text);
            }
            else
            {
                value = Localization.GetString(data_3.text, Utility.GetValue<int>(data_2, data_3.param_id));
            }

            Utility.GetComponent<Text>(obj_1, "Text").text = value;
            obj_1.SetActive(true);
        }

        for (int i = 0; i < data_1.vip_pack.Length; i++)
        {
            GameObject obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(REWARD_OBJ_NAME, reward_Obj, m_RewardObjList);
            Item_OneSlot clss = obj.GetComponent<Item_OneSlot>();

            // Type 2 entries are items and get long-press details. Item types 4 and 6 also pass
            // their lv. Any other type is cast straight to ItemOneSlotType and has no long-press
            // details.
            if (data_1.vip_pack[i].type == 2)
            {
                if (itemDataDic[data_1.vip_pack[i].id].type == 4 || 
                    itemDataDic[data_1.vip_pack[i].id].type == 6)
                {
                    clss.SetInfo(data_1.vip_pack[i].id, data_1.vip_pack[i].quantity, data_1.vip_pack[i].lv, ItemOneSlotType.Item)
                        .DisableSetAlphaInAwake()
                        .EnableLongPressShowItemDetail();                
                }
                else
                {
                    clss.SetInfo(data_1.vip_pack[i].id, data_1.vip_pack[i].quantity, ItemOneSlotType.Item).DisableSetAlphaInAwake().EnableLongPressShowItemDetail();
                }
            }
            else
            {
                clss.SetInfo(data_1.vip_pack[i].id, data_1.vip_pack[i].quantity, (ItemOneSlotType)data_1.vip_pack[i].type).DisableSetAlphaInAwake();
            }

            // 特別獎勵底圖
            if (obj.transform.Find("special_reward") != null)
            {
                // Reset hides this marker again before pooling, so a reused reward object never
                // carries over the previous pack's flag.
                obj.transform.Find("special_reward").gameObject.SetActive(data_1.vip_pack[i].reward_sp);
            }

            obj.SetActive(true);
        }
    }

    public void Reset()
    {
        foreach (GameObject go in m_RewardObjList)
        {
            if (go.transform.Find("special_reward") != null)
            {
                go.transform.Find("special_reward").gameObject.SetActive(false);
            }
        }

        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(CONTENT_OBJ_NAME, m_ContentObjList);

        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(REWARD_OBJ_NAME, m_RewardObjList);
    }

    private void SetButtonState()
    {
        var dict = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Query_Vip_Pack().query_vip_pack;
        // Keyed by the level string from Utility.LoadString; a level with no entry in
        // query_vip_pack throws.
        bool hasBuy = dict[Utility.LoadString(m_Level, string.Empty)];

        Utility.GetComponent<Text>(buy_Obj, "Buy_Text").text = hasBuy ? Localization.GetString("001000005") : Localization.GetString("001000017");

        Button btn = buy_Obj.GetComponent<Button>();

        // For example, with player VIP level 5, an unbought level-3 pack is enabled, while a
        // level-6 pack, or a level-3 pack already bought, is disabled.
        btn.interactable = m_Level <= MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.vip_level && !hasBuy;

        m_CanClick = btn.interactable;
    }

    private void OnClick(GameObject go)
    {

        if (go == buy_Obj && m_CanClick)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
            // Both price and m_Price come from the same price field of the same row; price is read
            // again here for the message, while m_Price, stored in SetInfo, is used for the quartz
            // check.
            int price = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Vip_Pack_Data>>(ENUM.MasterData.vip_pack_data)[m_Level.ToString()].price;
            if (MonoBehaviourSingleton<DataManager>.Instance.HasEnoughQuartz(m_Price))
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"),
                    string.Format(Localization.GetString("001000028"), price),
                 
                () =>
                {
                    // The purchase request is sent only from the confirm action; the null argument
                    // means the cancel choice does nothing.
                    MonoBehaviourSingleton<GameAPI>.Instance.Player_Buy_Vip_Pack(m_Level, this.OnPlayer_Buy_Vip_Pack);
                }, null);
            }
            else
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("001000030"), MessageType.Confirm);
            }
        }
    }

    private void OnPlayer_Buy_Vip_Pack(bool isSuccess, int errorCode, System.Object userData)
    {
        if (isSuccess)
        {
            // Setting the cached flag lets SetButtonState see the pack as bought without a new
            // query, so the button turns non-interactable and shows the bought text.
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Query_Vip_Pack().query_vip_pack[Utility.LoadString(m_Level, string.Empty)] = true;

            SetButtonState();
            main.CharTalk(IAP_Main.State.BuyVipSuccess);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("015000053"), MessageType.Confirm);
        }
    }
}
