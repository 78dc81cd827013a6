/*
 * Shows an activity draw pool's rewards as a scrollable list of pooled slots, filtered by tab.
 * SetInfo stores the reward array, and In then spawns a slot for each Character-type reward before
 * the base entry runs, so SetInfo has to come first. OnIn selects tab 0, which shows every slot,
 * groups the slots by Type with the highest Talent first, rebuilds the layout and scrolls to the
 * top. The scroll rect and the slider mirror each other through inverted normalized positions.
 * OnOut returns all slots to the pool and turns the first tab toggle back on.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using APIClass;
using ENUM;
using MasterClass;
using CodeStage.AntiCheat.ObscuredTypes;
using ElneRo;

public class Popup_DrawPoolInfo : GamePanel
{
	/// <summary>
	/// 子物件參照
	/// </summary>
	public GameObject[] tab_Objs;
	/// <summary>
	/// 	項目清單
	/// </summary>
	public GameObject item_Obj;
	/// <summary>
	/// 確認按鈕
	/// </summary>
	public GameObject confirm_Obj;
	/// <summary>
	/// 滑動區域
	/// </summary>
	public ScrollRect item_ScrollRect;
	/// <summary>
	/// 滑桿
	/// </summary>
	public Slider slider;
	/// <summary>
	/// 標題
	/// </summary>
	public Text title_text;
	/// <summary>
	/// 對應RewardType
	/// </summary>
	int main_type;
	/// <summary>
	/// 抽獎列表
	/// </summary>
	APIClass.Event_Activity_Draw_Pool_List.Reward_List[] m_RewardList;
	/// <summary>
	/// 獎勵項目清單根目對應
	/// </summary>
	private ENUM.GACHA_TAB_TYPE m_NowTab;
	/// <summary>
	/// 項目清單丟物件池
	/// </summary>
	private readonly string ITEM_OBJ_TAG = "DRAWPOOL_OBJ";
	/// <summary>
	/// 存已生成清單方便一次取回
	/// </summary>
	private List<GameObject> m_ItemObjList = new List<GameObject>();
	/// <summary>
	/// 顏色設定 #FAF8D9
	/// </summary>
	private Color m_OnColor = new Color(0.98039216f, 0.972549f, 0.8509804f);
	/// <summary>
	/// 顏色設定 #D8AB94
	/// </summary>
	private Color m_OffColor = new Color(0.84705883f, 0.67058825f, 0.5803922f);
	
	private void Awake()
		{
		RegisterBtnEvent();
		SetUILocalizationLabel();
		item_ScrollRect.onValueChanged.AddListener((Vector2 a) => { ChangeScrollPos(); });
		slider.onValueChanged.AddListener((float a) => { ChangeSliderPos(); });
		}
	/// <summary>
	/// 清單捲動時同步滑桿
	/// </summary>
	public void ChangeScrollPos()
		{
		// A verticalNormalizedPosition of 1 is the top, so the slider reads 0 at the top; a scroll
		// position of 0.25 gives a slider value of 0.75.
		slider.value = 1f - item_ScrollRect.verticalNormalizedPosition;
		}
	/// <summary>
	/// 滑桿移動時同步清單
	/// </summary>
	public void ChangeSliderPos ()
		{
		item_ScrollRect.verticalNormalizedPosition = 1f - slider.value;
		}
	/// <summary>
	/// 面板IN特效時呼叫
	/// </summary>
	public override void In()
	{
		CreateItemsAndSetInfo();
		base.In();
	}
	/// <summary>
	/// 面板IN時呼叫
	/// </summary>
	protected override void OnIn()
	{
		SetNowTab(0);
	}
	/// <summary>
	/// 面板OUT時呼叫
	/// </summary>
	protected override void OnOut()
	{
		Reset();
	}
	/// <summary>
	/// 設定奬勵清單
	/// </summary>
	/// <param name="data"></param>
	public override void SetInfo(params object[] data)
		{
		// The cast works only when the caller passes a Reward_List[] as the whole params argument:
		// array covariance lets it bind directly as the object[]. Any other arguments throw
		// InvalidCastException.
		m_RewardList =(APIClass.Event_Activity_Draw_Pool_List.Reward_List[])(object) data;
		}
	/// <summary>
	/// 調整字體顏色
	/// </summary>
	/// <param name="obj"></param>
	public void ChangeButton (Toggle obj)
		{
		// Looks up the child Text named "Label" and colours it by the toggle's isOn state.
		Utility.GetComponent<Text>(obj.gameObject, "Label").color = obj.isOn ? m_OnColor : m_OffColor;
		}
	/// <summary>
	/// 設定目前分頁並更新物件
	/// </summary>
	/// <param name="type">The type.</param>
	public void SetNowTab(int type)
		{
		// The int is cast straight to the enum; 0 acts as the "all" tab in OpenItemsWithTargetTab.
		m_NowTab = (ENUM.GACHA_TAB_TYPE)type;
		OpenItemsWithTargetTab(m_NowTab);
		}
	//function
	/// <summary>
	/// 打開對應的清單頁 資料已生成
	/// </summary>
	/// <param name="tabType">Tab type.</param>
	private void OpenItemsWithTargetTab(ENUM.GACHA_TAB_TYPE tabType)
	{
		List<GameObject> itemList = new List<GameObject>();
		foreach (GameObject item in m_ItemObjList)
		{
			// Tab 0 shows every slot whatever its Type; tab 2, for example, shows only the slots
			// whose Type is 2 and hides the rest.
			if (item.GetComponent<DrawPool_OneSlot>().Type == (int)tabType || (int)tabType == 0 ){
				item.SetActive(true);
				itemList.Add(item);
			}else{
				item.SetActive(false);
			}
		}
		// Only the visible slots are reordered.
		ReSortBagItem(itemList);
		// The layout is rebuilt first so that resetting the scroll to the top uses the new content
		// size.
		LayoutRebuilder.ForceRebuildLayoutImmediate(item_ScrollRect.GetComponent<RectTransform>());
		item_ScrollRect.verticalNormalizedPosition = 1;
	}
	/// <summary>
	/// 重新排序列表
	/// </summary>
	/// <param name="itemList">Item list.</param>
	private void ReSortBagItem(List<GameObject> itemList)
	{
		Dictionary<int, List<GameObject>> ssrItemDic = new Dictionary<int, List<GameObject>>();
		// Groups the slots by Type and sorts each group by descending Talent. For slots (Type,
		// Talent) of (1,3), (2,5), (1,5), group 1 becomes [5,3] and group 2 becomes [5], and the
		// loop below gives them sibling indexes 0, 1 and 2.
		ssrItemDic = itemList.GroupBy(o => o.GetComponent<DrawPool_OneSlot>().Type).ToDictionary(o => o.Key, o => o.OrderByDescending(oneSlot => oneSlot.GetComponent<DrawPool_OneSlot>().Talent).ToList());
		int itemSortingIndex = 0;
		foreach(int key in ssrItemDic.Keys)
		{
			for (int i = 0 ; i < ssrItemDic[key].Count;i++)
			{
				ssrItemDic[key][i].transform.SetSiblingIndex(itemSortingIndex);
				itemSortingIndex++;
			}
		}
	}
	/// <summary>
	/// 創建item&放進List&設定資料
	/// </summary>
	private void CreateItemsAndSetInfo()
		{
		// Returns slots from an earlier opening to the pool before spawning new ones, so
		// re-entering does not stack duplicates.
		PoolManager.Instance.DespawnList(ITEM_OBJ_TAG, m_ItemObjList);
		for (int i = 0 ; i < m_RewardList.Length ;i ++)
			{
			// Only rewards whose type equals Character get a slot; all other rewards are skipped.
			if (m_RewardList[i].type==(int)GACHA_TAB_TYPE.Character)
				{
				GameObject _obj = PoolManager.Instance.SpawnInList(ITEM_OBJ_TAG,item_Obj,m_ItemObjList);
				_obj.GetComponent<DrawPool_OneSlot>().SetActivityDrawOneSlotInfo(m_RewardList[i]);
				_obj.SetActive(true);
				}
			}
		}
	/// <summary>
	/// 重置面板 在事件panel 回去本活動時使用
	/// </summary>
	public void Reset()
		{
			PoolManager.Instance.DespawnList(ITEM_OBJ_TAG, m_ItemObjList);
			// Turning the first toggle back on matches the tab 0 that OnIn selects on the next
			// opening.
			tab_Objs[0].GetComponent<Toggle>().isOn = true;
		}
	/// <summary>
	/// RegisterBtnEvent.
	/// </summary>
	private void RegisterBtnEvent()
	{
		foreach (GameObject g in tab_Objs)
		{
			// Tabs and confirm share one handler, but only confirm changes state there; tab clicks
			// just play the tab sound.
			EventListener.Get(g).onClick = OnClickFunction;
		}
		EventListener.Get(confirm_Obj).onClick = OnClickFunction;
	}
	/// <summary>
	/// Sets the UI localization label.
	/// </summary>
	private void SetUILocalizationLabel()
	{
		title_text.text = Localization.GetString("023000014");
		Utility.GetComponent<Text>(tab_Objs[0],"Label").text = Localization.GetString("023000004");
		Utility.GetComponent<Text>(tab_Objs[1],"Label").text = Localization.GetString("033000016");
		Utility.GetComponent<Text>(tab_Objs[2],"Label").text = Localization.GetString("023000021");
		Utility.GetComponent<Text>(tab_Objs[3],"Label").text = Localization.GetString("023000022");
		Utility.GetComponent<Text>(confirm_Obj, "Text").text = Localization.GetString("016000005");
	}
	/// <summary>
	/// 按鈕動作
	/// </summary>
	/// <param name="obj">Object.</param>
	public void OnClickFunction(GameObject obj)
		{
		// Confirm plays the close sound and every other button plays the tab sound.
		string se = (obj == confirm_Obj) ? CONST.SE_Close : CONST.SE_Tab;
		AudioManager.Instance.PlayEffect(se);
		if (obj == confirm_Obj)
			{
			PanelManager.Instance.ClosePopPanel(PopPanelType.DrawPoolInfo);
			return;
			}
		}
}
