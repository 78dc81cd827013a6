/*
 * Shows one reward row of a seven-day event. SetInfo looks up the row's reward entry by day, type
 * and activity keys in the list GameAPI returns, then builds pooled item slots, the progress bar,
 * the confirm button and the claim glow from that entry. After a claim, Refresh marks the entry
 * received in place and redraws the button, glow and special-reward effects without refetching.
 * Reset turns effects off, returns pooled items and restores the button and quartz node, so a
 * pooled row can take a new SetInfo. Refresh needs SetInfo to have run first, because m_TypeList
 * is null until then.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class SevenDaysExtended_OneSlot : MonoBehaviour, IReset
{
    public Text titleText;
    public GameObject barNodeObj;
    public Image barImage;
    public Text barText;
    public GameObject canReceiveEffectObj;
    public GameObject itemObj;
    /// <summary>
    /// Pool key used both when spawning item slots and when Reset despawns them, so both calls must
    /// use the same key.
    /// </summary>
    const string OBJ_NAME = "UserReturn_OneSlot_Obj";
    /// <summary>
    /// Scrolling is enabled only above this count: 7 rewards turn the ScrollRect on, 6 leave it
    /// off.
    /// </summary>
    const int MAX_VIEW_ITEM_COUNT = 6;
    public GameObject confirmObj;
    public Text confirmBtnText;
    public GameObject quartzNodeObj;
    public ScrollRect itemScrollRect;
    string m_Day = null;
    string m_Type = null;
    string m_Activity = null;
    /// <summary>
    /// A reference to the entry inside the list GameAPI returned, so Refresh changes
    /// receiving_status on that entry itself.
    /// </summary>
    APIClass.Activity_Reward_List.Type_List m_TypeList = null;
    List<GameObject> m_ItemObjList = new List<GameObject>();
    /// <summary>
    /// Holds only the spawned slots whose reward has reward_sp set, so their effect can be switched
    /// as a group; it is cleared in Reset.
    /// </summary>
    List<GameObject> m_SpecialRewardObjList = new List<GameObject>();
    public string Day { get { return m_Day; } }
    public string Type { get { return m_Type; } }
    public string Activity { get { return m_Activity; } }
    public APIClass.Activity_Reward_List.Type_List TypeList { get { return m_TypeList; } }
    public void SetInfo(string day, string type, string activity)
    {
        m_Day = day;
        m_Type = type;
        m_Activity = activity;
        // Chains three keyed lookups, so day, type and activity must all be present in the
        // returned list.
        m_TypeList = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Activity_Sevenday_Part2_List().activity_reward_list[day].type_list[type][activity];
        RefreshUI();
    }
    public void Refresh()
    {
        // Sets the status locally rather than refetching, so the button, glow and effects below
        // all switch to their received state.
        m_TypeList.receiving_status = (int)ButtonReceiveStatus.Received;
        SetConfirmBtn();
        CheckCanReceiveEffect();
        // Because the status was just set to Received, this passes false, which turns the special
        // effects off.
        MonoBehaviourSingleton<GameManager>.Instance.CheckEventSpecialRewardObjEffectActive(m_SpecialRewardObjList, m_TypeList.receiving_status != (int)ButtonReceiveStatus.Received);
    }
    void RefreshUI()
    {
        titleText.text = m_TypeList.text;
        CreateItems();
        // Effects run only while the entry is not yet received.
        MonoBehaviourSingleton<GameManager>.Instance.CheckEventSpecialRewardObjEffectActive(m_SpecialRewardObjList, m_TypeList.receiving_status != (int)ButtonReceiveStatus.Received);
        SetBar();
        SetConfirmBtn();
        CheckCanReceiveEffect();
    }
    void CheckCanReceiveEffect()
    {
        // Only Unreceived shows the glow; Other and Received hide it.
        canReceiveEffectObj.SetActive(m_TypeList.receiving_status == (int)ButtonReceiveStatus.Unreceived);
    }
    void CreateItems()
    {
        foreach (var item in m_TypeList.reward_list)
        {
            // Passing m_ItemObjList lets Reset despawn every slot this row spawned.
            GameObject itemObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(OBJ_NAME, this.itemObj, m_ItemObjList);
            Item_OneSlot uiItem = itemObj.GetComponentInChildren<Item_OneSlot>(true);
            var type = (ENUM.ItemOneSlotType)item.reward_type;
            if (type == ENUM.ItemOneSlotType.Item)
            {
                var bagType = (ENUM.BAG_TAB_TYPE)MonoBehaviourSingleton<DataManager>.Instance.GetItemType(item.reward_id);
                // Soul weapons and soul fragments use the overload that also takes reward_lv.
                if (bagType == ENUM.BAG_TAB_TYPE.SoulWeapon || bagType == ENUM.BAG_TAB_TYPE.SoulFragment)
                {

                    uiItem.SetInfo(item.reward_id, item.quantity, item.reward_lv, type).EnableLongPressShowItemDetail();
                }
                else
                {
                    uiItem.SetInfo(item.reward_id, item.quantity, type).EnableLongPressShowItemDetail();
                }
            }
            else
            {
                // Non-item rewards get no long-press detail.
                uiItem.SetInfo(item.reward_id, item.quantity, (ENUM.ItemOneSlotType)item.reward_type);
            }

            itemObj.SetActive(true);
            if (item.reward_sp)
            {
                m_SpecialRewardObjList.Add(itemObj);
            }
        }

        itemScrollRect.enabled = m_TypeList.reward_list.Length > MAX_VIEW_ITEM_COUNT;
    }
    void SetBar()
    {
        int nowValue = m_TypeList.now_values;
        int target = m_TypeList.finish_values;
        // A value of -1 in either field hides the bar. Otherwise, for example, 3 and 5 give the
        // text "3 / 5" and a fill of 0.6.
        if (target == -1 || nowValue == -1)
        {
            barNodeObj.SetActive(false);
        }
        else
        {
            barNodeObj.SetActive(true);
            barText.text = nowValue + " / " + target;
            barImage.fillAmount = (float)nowValue / (float)target;
        }
    }

    void SetConfirmBtn()
    {
        // Defaults are a visible red button, white tint, no red point and empty text; each status
        // case overrides only what differs.
        bool confirmActive = true;
        bool redPointActive = false;
        string imagePath = CONST.COMMON_BUTTON_RED_TYPE_ONE;
        string confirmText = string.Empty;
        Color filterColor = Color.white;
        switch ((ButtonReceiveStatus)m_TypeList.receiving_status)
        {
            case ButtonReceiveStatus.Unreceived: // 可領取
                redPointActive = true;
                confirmText = "005000026";
                break;

            case ButtonReceiveStatus.Received: // 已領取
                filterColor = Color.gray;
                confirmText = "005000042"; // 已領取
                break;

            case ButtonReceiveStatus.Other: // 需其他前往
                imagePath = CONST.COMMON_BUTTON_YELLOW_TYPE_ONE;
                // For this type key, entry type 1 shows the quartz node with finish_values and
                // hides the button text, type 2 shows the product's currency symbol and price, and
                // any other type follows the same movetype rule as other keys.
                if (m_Type.Equals("041000181"))
                {
                    if (m_TypeList.type == 1)
                    {
                        // 立即儲值
                        quartzNodeObj.SetActive(true);
                        confirmBtnText.gameObject.SetActive(false);
                        Utility.GetComponent<Text>(quartzNodeObj, "Text").text = $"{m_TypeList.finish_values}";
                    }
                    else if (m_TypeList.type == 2)
                    {
                        // 購買月卡
                        API.Product product = GetTargetProduct(m_TypeList.product_id);
                        // If the product is not found, confirmText stays empty.
                        if (product != null)
                        {
                            confirmText = product.currencySymbol + product.price; // 幣別 + 價格
                        }
                    }
                    else
                    {
                        // A movetype of -1 hides the confirm button entirely.
                        if (m_TypeList.movetype == -1)
                        {
                            confirmActive = false;
                        }
                        else
                        {
                            confirmText = "016000008"; // 前往
                        }
                    }
                }
                else
                {
                    if (m_TypeList.movetype == -1)
                    {
                        confirmActive = false;
                    }
                    else
                    {
                        confirmText = "016000008"; // 前往
                    }
                }
                break;
        }

        // When the button is hidden, its sprite, text, red point and tint are left as they were.
        confirmObj.SetActive(confirmActive);
        if (confirmActive)
        {
            Utility.GetComponent<Image>(confirmObj, "Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(imagePath);
            Utility.GetComponent<Text>(confirmObj, "Text").text = Localization.GetString(confirmText);
            Utility.GetGameObject(confirmObj, "RedPoint_Image").SetActive(redPointActive);
            // Applies gray in the Received case and white otherwise.
            Utility.SetColor(confirmObj.transform, filterColor);
        }
    }
    /// <summary>
    /// Linear search of the product info; when no id matches it logs an error and returns null,
    /// which the caller checks.
    /// </summary>
    API.Product GetTargetProduct(string product_id)
    {
        foreach (var product in MonoBehaviourSingleton<API>.Instance.GetProductInfo().products)
        {
            if (product.id == product_id)
            {
                return product;
            }
        }
        Debug.LogError($"not find product_id : {product_id} info.");
        return null;
    }
    public void Reset()
    {
        MonoBehaviourSingleton<GameManager>.Instance.InactiveEventSpecialRewardObjEffect(m_SpecialRewardObjList);
        m_SpecialRewardObjList.Clear();
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(OBJ_NAME, m_ItemObjList);
        quartzNodeObj.SetActive(false);
        // Restores the objects that SetConfirmBtn can switch off: the button on the movetype -1
        // path and its text on the quartz path.
        confirmObj.SetActive(true);
        confirmBtnText.gameObject.SetActive(true);
    }

    /// <summary>
    /// Values match the integer receiving_status stored in the reward entry.
    /// </summary>
    enum ButtonReceiveStatus
    {
        Unreceived = 1,
        Other = 2,
        Received = 3
    }
}
