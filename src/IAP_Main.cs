/*
 * Runs a two-page shop panel that shows either a purchase list or a VIP pack list. SetInfo or
 * ChangePage set m_Type, and ShowPage activates the matching page and rebuilds that page's list
 * from a fresh server response. The purchase list fetches the product list, gets store info for
 * every product id, and only then spawns one pooled IAP_OneSlot per entry. Clicking a slot
 * purchases it and rebuilds the list afterwards. The VIP list queries pack status and spawns one
 * VIP_OneSlot per vip_data level in numeric order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

/// <summary>
/// 儲值面板 (GamePanelType.IAP): 開啟時顯示的頁面由SetPanelInfo的Type決定 (儲值 / VIP)
/// 儲值頁列出伺服器的儲值商品 (player/buy_quartz_list), 點選商品即購買 (GameManager.Purchase)
/// VIP頁依VIP等級(vip_data)列出各等級的禮包 (VIP_OneSlot, player/query_vip_pack)
/// </summary>
public class IAP_Main : GamePanel
{
    public enum Type
    {
        IAP,
        Vip
    }

    /// <summary>
    /// 看板角色說話的時機
    /// </summary>
    public enum State
    {
        BuyVipSuccess
    }

    public GameObject iapPage_Obj;
    public GameObject vipPage_Obj;
    public Text talk_Text;
    public GameObject iapOneSlot_Obj;
    public GameObject vipOneSlot_Obj;

    /// <summary>
    /// CharTalk indexes this dictionary directly, so a State without an entry throws
    /// KeyNotFoundException.
    /// </summary>
    private readonly Dictionary<State, string> TALK_KEY_DICT = new Dictionary<State, string>
    {
        { State.BuyVipSuccess, "015000053" },
    };

    /// <summary>
    /// Defaults to the purchase page; ChangePage flips between the two values.
    /// </summary>
    private Type m_Type = Type.IAP;
    private List<GameObject> m_IAPSlotList = new List<GameObject>();
    private List<GameObject> m_VipSlotList = new List<GameObject>();

    /// <summary>
    /// Pool keys for the two slot kinds; each list is despawned under its key before it is rebuilt.
    /// </summary>
    private readonly string IAP_OBJ_NAME = "IAP_OneSlot_OBJ";
    private readonly string VIP_OBJ_NAME = "VIP_OneSlot_OBJ";

    public override void SetInfo(params object[] _data)
    {
        // _data[0] must be a boxed IAP_Main.Type, or the cast throws.
        m_Type = (Type)_data[0];
        ShowPage();
    }

    /// <summary>
    /// 儲值頁與VIP頁互換
    /// </summary>
    public void ChangePage()
    {
        m_Type = m_Type == Type.IAP ? Type.Vip : Type.IAP;
        ShowPage();
    }

    public void CharTalk(State state)
    {
        talk_Text.text = Localization.GetString(TALK_KEY_DICT[state]);
    }

    private void ShowPage()
    {
        iapPage_Obj.SetActive(m_Type == Type.IAP);
        vipPage_Obj.SetActive(m_Type == Type.Vip);
        if (m_Type == Type.IAP)
        {
            ShowIAPList();
        }
        else
        {
            ShowVipList();
        }
    }

    /// <summary>
    /// 向伺服器取得VIP禮包購買狀態後, 依VIP等級(vip_data)列出各等級的禮包
    /// </summary>
    private void ShowVipList()
    {
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Query_Vip_Pack((isSuccess, errorCode, userData) =>
        {
            // On failure the previous slots stay as they were and nothing retries.
            if (!isSuccess)
            {
                return;
            }
            Dictionary<string, MasterClass.Vip_Data> vipDataDic = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Vip_Data>>(ENUM.MasterData.vip_data);
            // Despawning first keeps repeated opens or page switches from stacking rows.
            PM.DespawnList(VIP_OBJ_NAME, m_VipSlotList);
            // Keys are parsed as integers and sorted numerically, so "10" comes after "9" instead
            // of after "1". A key that is not a number makes int.Parse throw.
            foreach (int level in vipDataDic.Keys.Select(int.Parse).OrderBy(lv => lv))
            {
                GameObject obj = PM.SpawnInList(VIP_OBJ_NAME, vipOneSlot_Obj, m_VipSlotList);
                obj.name = level.ToString();
                obj.SetActive(true);
                // Each slot gets its level and this panel.
                obj.GetComponent<VIP_OneSlot>().SetInfo(level, this);
            }
        });
    }

    /// <summary>
    /// 向伺服器取得儲值商品, 向商店查詢商品資訊(價格)後列出
    /// </summary>
    private void ShowIAPList()
    {
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Buy_Quartz_List((isSuccess, errorCode, userData) =>
        {
            if (!isSuccess)
            {
                return;
            }
            // The list is read from GameAPI's cache after the request succeeds.
            Dictionary<string, APIClass.Player_Buy_Quartz_List.Buy_Quartz_List> iapDict = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Buy_Quartz_List().buy_quartz_list;
            // Every product id is sent, and slots are built only in the completion callback.
            GM.InitIAPInfo(iapDict.Values.Select(data => data.product_id).ToArray(), () =>
            {
                PM.DespawnList(IAP_OBJ_NAME, m_IAPSlotList);
                // index counts slots from 0 in dictionary enumeration order.
                int index = 0;
                foreach (KeyValuePair<string, APIClass.Player_Buy_Quartz_List.Buy_Quartz_List> pair in iapDict)
                {
                    GameObject obj = PM.SpawnInList(IAP_OBJ_NAME, iapOneSlot_Obj, m_IAPSlotList);
                    obj.name = pair.Key;
                    obj.SetActive(true);
                    obj.GetComponent<IAP_OneSlot>().SetInfo(pair.Key, index++, pair.Value);
                    // Plain assignment replaces any handler left on a reused pooled slot, so one
                    // click never buys twice.
                    EventListener.Get(obj).onClick = OnClickIAP;
                }
            });
        });
    }

    /// <summary>
    /// 購買點選的儲值商品 (單次購買), 完成後重新列出商品
    /// </summary>
    private void OnClickIAP(GameObject obj)
    {
        AM.PlayEffect(CONST.SE_Common);
        IAP_OneSlot slot = obj.GetComponent<IAP_OneSlot>();
        // ShowIAPList is the completion callback, so the list is refetched after the purchase.
        GM.Purchase(0, "0", "0", slot.ID, slot.ProductID, ShowIAPList);
    }
}
