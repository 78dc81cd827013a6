/*
 * Shows one reward row of an activity event: its title, a progress bar, the reward items and a
 * claim button whose look follows a receiving status. SetInfo reads the row's entry from GameAPI's
 * activity return list by day, type and activity, caches it, and RefreshUI builds everything from
 * that cached entry. Reward item objects come from PoolManager and are tracked in two lists that
 * Reset returns and clears, so Reset should run before the slot is filled again or items pile up.
 * Refresh only flips the cached status to received and redraws the button and effects.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using ElneRo;

using ENUM;
using APIClass;

public class UserReturn_OneSlot : MonoBehaviour, IReset
{
    /// <summary>
    /// Numeric values match the receiving_status integers in the API entry, so the casts below
    /// compare them directly.
    /// </summary>
    enum ButtonReceiveStatus { Unreceived = 1, Other = 2, Received = 3 };

    public Text titleText;
    public GameObject barNodeObj;
    public Image barImage;
    public Text barText;
    public GameObject canReceiveEffectObj;
    public GameObject itemObj;

    const string OBJ_NAME = "UserReturn_OneSlot_Obj";
    const int MAX_VIEW_ITEM_COUNT = 6;
    public GameObject confirmObj;
    public Text confirmBtnText;

    public GameObject quartzNodeObj;

    public ScrollRect itemScrollRect;

    private string m_Day;
    private string m_Type;
    private string m_Activity;
    /// <summary>
    /// Cached reference to the API entry; Refresh writes its status field in place.
    /// </summary>
    private Activity_Reward_List.Type_List m_TypeList;

    private List<GameObject> m_ItemObjList = new List<GameObject>();
    /// <summary>
    /// Subset of m_ItemObjList holding rewards flagged reward_sp, whose special effect is toggled
    /// separately.
    /// </summary>
    private List<GameObject> m_SpecialRewardObjList = new List<GameObject>();

    public string Day
    {
        get { return m_Day; }
    }
    public string Type
    {
        get { return m_Type; }
    }
    public string Activity
    {
        get { return m_Activity; }
    }

    public Activity_Reward_List.Type_List TypeList
    {
        get { return m_TypeList; }
    }

    public void SetInfo(string day, string type, string activity)
    {
        m_Day = day;
        m_Type = type;
        m_Activity = activity;
        m_TypeList = GameAPI.Instance.GetEvent_Get_Activity_Return_List().activity_reward_list[day].type_list[type][activity];

        RefreshUI();
    }

    public void Refresh()
    {
        // Sets the status locally without reloading API data; the bar and item list are not
        // rebuilt here.
        m_TypeList.receiving_status = (int)ButtonReceiveStatus.Received;
        SetConfirmBtn();
        CheckCanReceiveEffect();
        // Special reward effects stay on only while the entry is not yet received.
        GameManager.Instance.CheckEventSpecialRewardObjEffectActive(m_SpecialRewardObjList, m_TypeList.receiving_status != (int)ButtonReceiveStatus.Received);
    }

    private void RefreshUI()
    {
        titleText.text = m_TypeList.text;
        CreateItems();
        // Must follow CreateItems, which fills m_SpecialRewardObjList.
        GameManager.Instance.CheckEventSpecialRewardObjEffectActive(m_SpecialRewardObjList, m_TypeList.receiving_status != (int)ButtonReceiveStatus.Received);
        SetBar();
        SetConfirmBtn();
        CheckCanReceiveEffect();
    }

    private void CheckCanReceiveEffect()
    {
        // Only the unreceived status shows the effect; Other and Received both hide it.
        canReceiveEffectObj.SetActive(m_TypeList.receiving_status == (int)ButtonReceiveStatus.Unreceived);
    }

    private void CreateItems()
    {
        Reward_List[] rewardLists = m_TypeList.reward_list;

        GameObject obj = null;
        Item_OneSlot itemOneSlot = null;
        ItemOneSlotType itemOneSlotType = ItemOneSlotType.None;

        foreach (Reward_List rewardList in rewardLists)
        {
            // Each spawned object is appended to m_ItemObjList so Reset can despawn all of them
            // together.
            obj = PoolManager.Instance.SpawnInList(OBJ_NAME, itemObj, m_ItemObjList);
            itemOneSlot = obj.GetComponentInChildren<Item_OneSlot>(true);

            itemOneSlotType = (ItemOneSlotType)rewardList.reward_type;

            switch (itemOneSlotType)
            {
                case ItemOneSlotType.Item:
                    BAG_TAB_TYPE tabType = (BAG_TAB_TYPE)DataManager.Instance.GetItemType(rewardList.reward_id);
                    // Soul weapons and fragments use the overload that also takes reward_lv; other
                    // items omit the level.
                    if (tabType == BAG_TAB_TYPE.SoulWeapon || tabType == BAG_TAB_TYPE.SoulFragment)
                    {
                        itemOneSlot.SetInfo(rewardList.reward_id, rewardList.quantity, rewardList.reward_lv, itemOneSlotType).EnableLongPressShowItemDetail();    
                    }
                    else
                    {
                        itemOneSlot.SetInfo(rewardList.reward_id, rewardList.quantity, itemOneSlotType).EnableLongPressShowItemDetail();     
                    }                  
                    break;
                default:
                    // Non-item rewards get no long-press detail.
                    itemOneSlot.SetInfo(rewardList.reward_id, rewardList.quantity, (ItemOneSlotType)rewardList.reward_type);
                    break;
            }

            obj.SetActive(true);

            if (rewardList.reward_sp)
            {
                m_SpecialRewardObjList.Add(obj);
            }
        }

        // Scrolling is enabled only past six rewards: six rewards leave it off, seven turn it on.
        itemScrollRect.enabled = rewardLists.Length > MAX_VIEW_ITEM_COUNT;
    }

    private void SetBar()
    {
        int nowValues = m_TypeList.now_values;
        int finishValues = m_TypeList.finish_values;

        // A value of -1 in either field hides the bar entirely.
        if (finishValues == -1 || nowValues == -1)
        {
            barNodeObj.SetActive(false);
        }
        else
        {
            barNodeObj.SetActive(true);
            barText.text = nowValues + " / " + finishValues;
            // For example, now 3 and finish 5 give text "3 / 5" and a fill of 0.6.
            barImage.fillAmount = (float)nowValues / (float)finishValues;
        }
    }

    private void SetConfirmBtn()
    {
        // Defaults apply to any status outside 1 to 3: active red button with an empty text key
        // and no red point.
        bool activeBtn = true;
        bool showRedPoint = false;
        string btnType = CONST.COMMON_BUTTON_RED_TYPE_ONE; ;
        string btnTextKey = string.Empty;
        Color confirmBtnColor = Color.white;

        switch ((ButtonReceiveStatus)m_TypeList.receiving_status)
        {
            case ButtonReceiveStatus.Unreceived:
                showRedPoint = true;
                btnTextKey = "005000026"; //領取
                break;
            case ButtonReceiveStatus.Received:
                confirmBtnColor = Color.gray;
                btnTextKey = "005000042"; //已領取
                break;
            case ButtonReceiveStatus.Other:
                btnType = CONST.COMMON_BUTTON_YELLOW_TYPE_ONE;

                // 復歸活動
                if (m_Type.Equals("041000181"))
                {
                    switch (m_TypeList.type)
                    {
                        // 水晶
                        case 1:
                            // Type 1 shows the quartz node with finish_values as its text and
                            // hides the regular button label; Reset undoes both.
                            quartzNodeObj.SetActive(true);
                            confirmBtnText.gameObject.SetActive(false);
                            Utility.GetComponent<Text>(quartzNodeObj, "Text").text = m_TypeList.finish_values.ToString();
                            break;
                        // 儲值
                        case 2:
                            ElneRo.API.Product product = GetTargetProduct(m_TypeList.product_id);
                            // When no matching product is found the text key stays empty.
                            if (product != null)
                                btnTextKey = product.currencySymbol + product.price;
                            break;
                        // 其他活動
                        default:
                            // A movetype of -1 means the row has nothing to go to, so the button
                            // is hidden.
                            if (m_TypeList.movetype == -1)
                            {
                                activeBtn = false;
                            }
                            else
                            {
                                btnTextKey = "016000008"; //前往    
                            }
                            break;
                    }
                }
                else
                {
                    if (m_TypeList.movetype == -1)
                    {
                        activeBtn = false;
                    }
                    else
                    {
                        btnTextKey = "016000008"; //前往    
                    }
                }
                break;
        }

        // When the button is hidden, its sprite, text, red point and color are left as they were.
        confirmObj.SetActive(activeBtn);
        if (activeBtn)
        {
            Utility.GetComponent<Image>(confirmObj, "Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(btnType);
            Utility.GetComponent<Text>(confirmObj, "Text").text = Localization.GetString(btnTextKey);
            Utility.GetGameObject(confirmObj, "RedPoint_Image").SetActive(showRedPoint);
            // Gray for received rows, white otherwise.
            Utility.SetColor(confirmObj.transform, confirmBtnColor);
        }
    }

    private ElneRo.API.Product GetTargetProduct(string product_id)
    {
        // Linear search by id over the product info list; the first match wins.
        foreach (ElneRo.API.Product product in MonoBehaviourSingleton<ElneRo.API>.Instance.GetProductInfo().products)
        {
            if (product.id == product_id) return product;
        }

        // Logs and returns null when no product has this id.
        Debug.LogError("not find product_id : " + product_id + " info.");
        return null;
    }

    public void Reset()
    {
        // Effects are turned off before the list is cleared so pooled objects do not keep them.
        GameManager.Instance.InactiveEventSpecialRewardObjEffect(m_SpecialRewardObjList);
        m_SpecialRewardObjList.Clear();

        // Returns every spawned reward object to the pool under the same name used when spawning.
        PoolManager.Instance.DespawnList(OBJ_NAME, m_ItemObjList);

        // Restores the visibility that SetConfirmBtn may have changed, so a reused slot starts
        // from the default layout.
        quartzNodeObj.SetActive(false);
        confirmObj.SetActive(true);
        confirmBtnText.gameObject.SetActive(true);
    }
}
