/*
 * Shows a popup that lists gacha rewards and filters them by tab. SetInfo must be called with the
 * reward array before the panel opens, because OnIn spawns one pooled slot per reward into
 * m_ItemObjList and then selects tab 0. Tab clicks go through OnClickFunction to SetNowTab.
 * SetNowTab shows the matching slots, reorders them by type and then by descending Talent, and
 * scrolls back to the top. The scroll rect and slider mirror each other with inverted values, and
 * OnOut returns every slot to the pool and checks the first tab toggle again.
 */
using System.Collections.Generic;
using System.Linq;
using ElneRo;
using UnityEngine;

/// <summary>
/// 常抽說明介面
/// </summary>
public class Popup_GachaInfo : GamePanel
{
    public GameObject[] tab_Objs;
    public GameObject item_Obj;
    public GameObject confirm_Obj;

    public UnityEngine.UI.ScrollRect item_ScrollRect;

    public UnityEngine.UI.Slider slider;

    public UnityEngine.UI.Text title_text;

    /// <summary>
    /// Pool tag used by both the spawn and despawn calls, so slots are recycled only while both use
    /// this same value.
    /// </summary>
    private readonly string ITEM_OBJ_TAG = "GACHA_OBJ";

    //將產生的道具放在這個list保存，之後方便找到
    private List<GameObject> m_ItemObjList = new List<GameObject>();

    /// <summary>
    /// Filled by SetInfo and read in CreateItemsAndSetInfo; it stays null until SetInfo runs.
    /// </summary>
    private APIClass.Gacha_List.Reward_List[] m_RewardList;

    private readonly Color m_OnColor = new Color(0.98039216f, 0.972549f, 0.8509804f);
    private readonly Color m_OffColor = new Color(0.84705883f, 0.67058825f, 0.5803922f);

    private ENUM.GACHA_TAB_TYPE m_NowTab;

    private void Awake()
    {
        RegisterBtnEvent();
        SetUILocalizationLabel();

        // The slider holds the inverse of the scroll position, so a scroll position of 0.3 sets
        // the slider to 0.7, and a slider value of 0.7 maps back to 0.3.
        item_ScrollRect.onValueChanged.AddListener((a) => ChangeScrollPos());
        slider.onValueChanged.AddListener((a) => ChangeSliderPos());
    }


    public void ChangeScrollPos()
    {
        slider.value = 1 - item_ScrollRect.verticalNormalizedPosition;
    }

    public void ChangeSliderPos()
    {
        item_ScrollRect.verticalNormalizedPosition = 1 - slider.value;
    }

    public override void In()
    {
        base.In();
    }

    protected override void OnIn()
    {
        CreateItemsAndSetInfo();
        SetNowTab(0);
    }

    protected override void OnOut()
    {
        Reset();
    }

    public override void SetInfo(params object[] data)
    {
        // The whole params array is cast to the reward array type, which works when the caller
        // passes a Reward_List[] directly, since C# then uses that array itself as the params
        // array.
        m_RewardList = (APIClass.Gacha_List.Reward_List[])(object)data;
    }

    /// <summary>
    /// 改變tab按鈕的color
    /// </summary>
    /// <param name="obj"></param>
    public void ChangeButton(UnityEngine.UI.Toggle obj)
    {
        // A checked toggle gets the on color on its label, and an unchecked toggle gets the off
        // color.
        Utility.GetComponent<UnityEngine.UI.Text>(obj.gameObject, "Label").color = obj.isOn ? m_OnColor : m_OffColor;
    }

    /// <summary>
    /// 設定現在的tab
    /// </summary>
    /// <param name="type"></param>
    public void SetNowTab(int type)
    {
        // The int is the tab's index in tab_Objs, cast straight to the enum, so the order of
        // tab_Objs must match the enum values.
        m_NowTab = (ENUM.GACHA_TAB_TYPE)type;

        OpenItemsWithTargetTab(m_NowTab);
    }

    /// <summary>
    /// 打開符合Tab類型的道具，關閉不符合的
    /// </summary>
    /// <param name="tabType"></param>
    private void OpenItemsWithTargetTab(ENUM.GACHA_TAB_TYPE tabType)
    {
        List<GameObject> unlockItem = new List<GameObject>();
        foreach (GameObject item in m_ItemObjList)
        {
            // A slot is shown when its Type equals the tab value, and every slot is shown when the
            // tab is All.
            if ((item.GetComponent<Gacha_OneSlot>().Type == (int)tabType) || (tabType == ENUM.GACHA_TAB_TYPE.All))
            {
                item.SetActive(true);
                unlockItem.Add(item);
            }
            else
            {
                item.SetActive(false);
            }
        }

        // Only the visible slots are passed on, so only they get fresh sibling indices starting at
        // 0.
        ReSortBagItem(unlockItem);

        //重新排版
        UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(item_ScrollRect.GetComponent<RectTransform>());

        // Set after the forced rebuild so the scroll starts at the top of the newly sized content.
        item_ScrollRect.verticalNormalizedPosition = 1;
    }

    /// <summary>
    /// 重新排列物件
    /// </summary>
    /// <param name="itemList"></param>
    private void ReSortBagItem(List<GameObject> itemList)
    {
        Dictionary<int, List<GameObject>> sortDic = new Dictionary<int, List<GameObject>>();

        //以Type來做分類
        sortDic = itemList.GroupBy(o => o.GetComponent<Gacha_OneSlot>().Type).ToDictionary(o => o.Key, o => o.OrderByDescending(oneSlot => oneSlot.GetComponent<Gacha_OneSlot>().Talent).ToList());

        //根據設定接強制轉換排序(每一個type排序是一樣的)
        int count = 0;
        // Indices are handed out group by group, in the order the dictionary enumerates its keys.
        // For example, two type-1 slots with Talent 5 and 3 take indices 0 and 1, higher Talent
        // first.
        foreach (int key in sortDic.Keys)
        {
            for (int i = 0; i < sortDic[key].Count; i++)
            {
                sortDic[key][i].transform.SetSiblingIndex(count);

                //index++
                count++;
            }
        }
    }

    /// <summary>
    /// 產生物件並進行初始化
    /// </summary>
    private void CreateItemsAndSetInfo()
    {
        //先回收所有的物件
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(ITEM_OBJ_TAG, m_ItemObjList);
        //生出玩家物品
        for (int i = 0; i < m_RewardList.Length; i++)
        {
            // 產生背包物品
            GameObject go = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(ITEM_OBJ_TAG, item_Obj, m_ItemObjList);
            // 設置資訊
            go.GetComponent<Gacha_OneSlot>().SetGachaOneSlotInfo(m_RewardList[i]);
            //設定
            go.SetActive(true);
        }
    }

    /// <summary>
    /// 重製資訊
    /// </summary>
    public void Reset()
    {
        // Returns the slots to the pool so the next CreateItemsAndSetInfo starts from an empty
        // list.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(ITEM_OBJ_TAG, m_ItemObjList);

        //設定tab個回到第一個
        tab_Objs[0].GetComponent<UnityEngine.UI.Toggle>().isOn = true;
    }

    /// <summary>
    /// 註冊按鈕事件
    /// </summary>
    private void RegisterBtnEvent()
    {
        foreach (GameObject obj in tab_Objs)
        {
            // All the tabs and the confirm button share OnClickFunction, which tells them apart by
            // reference.
            EventListener.Get(obj).onClick = OnClickFunction;
        }

        EventListener.Get(confirm_Obj).onClick = OnClickFunction;
    }

    /// <summary>
    /// 設定UI的文字
    /// </summary>
    private void SetUILocalizationLabel()
    {
        title_text.text = Localization.GetString("023000014");
        Utility.GetComponent<UnityEngine.UI.Text>(tab_Objs[0], "Label").text = Localization.GetString("023000004");
        Utility.GetComponent<UnityEngine.UI.Text>(tab_Objs[1], "Label").text = Localization.GetString("033000016");
        Utility.GetComponent<UnityEngine.UI.Text>(tab_Objs[2], "Label").text = Localization.GetString("023000021");
        Utility.GetComponent<UnityEngine.UI.Text>(tab_Objs[3], "Label").text = Localization.GetString("023000022");

        Utility.GetComponent<UnityEngine.UI.Text>(confirm_Obj, "Text").text = Localization.GetString("016000005");
    }

    /// <summary>
    /// 按鈕事件
    /// </summary>
    /// <param name="obj"></param>
    public void OnClickFunction(GameObject obj)
    {
        // The confirm button plays the close sound, and any tab plays the tab sound.
        string se = (obj == confirm_Obj) ? CONST.SE_Close : CONST.SE_Tab;
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(se);

        if (obj == confirm_Obj)
        {
            // Tells the main GachaInfo panel to start its auto scroll before this popup closes.
            MonoBehaviourSingleton<PanelManager>.Instance
                .GetPanelScript<GachaInfo_Main>(ENUM.GamePanelType.GachaInfo, ENUM.PanelType.Main)
                .SetAutoScrol();

            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.GachaInfo);
        }
        else
        {
            // IndexOf returns the clicked tab's position, which SetNowTab treats as the tab type.
            SetNowTab(System.Array.IndexOf(tab_Objs, obj));
        }
    }
}
