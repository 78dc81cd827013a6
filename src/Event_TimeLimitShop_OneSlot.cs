/*
 * Shows one purchasable bundle in the time-limited shop. SetInfo stores the event id and activity
 * key and calls RefreshUI(true). That builds reward icons, records the button's base position and
 * sets the prices. Later refreshes recompute the remaining-count title, sold-out look, red point
 * and effects from buy_count, limited_count and the player's quartz. A click does nothing when
 * sold out, offers a quartz purchase when funds are short, buys directly when one purchase
 * remains, and otherwise opens a quantity popup capped at what can be bought.
 */
using System.Collections.Generic;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class Event_TimeLimitShop_OneSlot : MonoBehaviour {

	public GameObject confirmBtnObj;
	public GameObject[] canBuyEffectObjArray;
	public Text titleText;
	public Text orignPriceText;
	public Text buyOnceQuartzCostText;
	public GameObject eventTimeLimitShopRewardObj;

	private string eventId;
	private string activityKey;
	private Vector3 confirmBtnBaselocalPosition;
	private Event_TimeLimitShop eventTimeLimitShopScript;
	private List<GameObject> m_EventTimeLimitShopRewardList = new List<GameObject>();
	private readonly string EVENT_TIME_LIMIT_SHOP_REWARD_ITEM_OBJECT_TAG = "EVENT_TIME_LIMIT_SHOP_REWARD_ITEM_OBJECT_TAG";
	private List<GameObject> specialRewardObjList = new List<GameObject>();

	/// <summary>
	/// Looked up fresh by activityKey, so writing buy_count changes the cached API response shared
	/// with the parent panel.
	/// </summary>
	private APIClass.Event_Get_Shop_Sale_List.Shop_Activity_Data.Activity_Reward_List timeLimitShopData { get { return MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Shop_Sale_List().shop_activity_data.activity_reward_list[activityKey]; } }
    private int playerQuartz { get { return MonoBehaviourSingleton<DataManager>.Instance.GetPlayerTotalQuartz(); } }
	void Awake () {
		RegisterBtnsEvent();
		SetUILocalizationLabel();
	}
	
	private void SetUILocalizationLabel()
	{
		Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("001000005");//購買
	}

	private void RegisterBtnsEvent () 
	{
		EventListener.Get(confirmBtnObj).onClick = OnClickFunction;
	}

	public void OnClickFunction(GameObject clickedObj) {

		if(clickedObj == confirmBtnObj) {

			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);

			if(timeLimitShopData.buy_count >= timeLimitShopData.limited_count ) return;
			if(playerQuartz >= timeLimitShopData.amount)
			{
				// With exactly one purchase left there is no quantity to pick, so one unit is
				// bought directly.
				if(timeLimitShopData.limited_count - timeLimitShopData.buy_count == 1 )
				{
					MonoBehaviourSingleton<GameAPI>.Instance.Event_Shop_Sale_Receive(eventId,activityKey,1,(isSuccess,errorCode,userData)=>{
						if(isSuccess)
						{
							int receiveListLength = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Shop_Sale_Receive().receive_list.Length;
							CLASS.ItemInfo[] _list = new CLASS.ItemInfo[receiveListLength];
							for(int i = 0 ; i < receiveListLength ; i ++ )
							{
								var reward_list = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Shop_Sale_Receive().receive_list[i];
								_list[i] = new CLASS.ItemInfo(reward_list.reward_id,(ENUM.ItemOneSlotType)reward_list.reward_type,reward_list.quantity,reward_list.reward_lv);
							}
							// The count is updated locally rather than by refetching, then
							// RefreshUI redraws the sold-out state.
							timeLimitShopData.buy_count += 1;
							RefreshUI();
							MonoBehaviourSingleton<GameManager>.Instance.ShowCommonObtain(_list,true);
						}
					});
				}
				else
				{
					// The result is the smaller of affordable and remaining; for example quartz
					// 250, amount 100, limit 5, bought 1 gives 250/100 = 2 against 4 left, so max
					// is 2.
					int max = playerQuartz/timeLimitShopData.amount > timeLimitShopData.limited_count - timeLimitShopData.buy_count ? timeLimitShopData.limited_count - timeLimitShopData.buy_count : playerQuartz/timeLimitShopData.amount;
					// This slot component goes to the popup along with the cap.
					MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.LargeQuantityBuy, eventId, activityKey, gameObject.GetComponent<Event_TimeLimitShop_OneSlot>(), max);
					MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.LargeQuantityBuy);
				}
			}
			else
			{
				MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"),Localization.GetString("810000002"), MessageType.GotoBuyQuartz);
			}
		}
	}
	
	public void Reset () 
    {
        MonoBehaviourSingleton<GameManager>.Instance.InactiveEventSpecialRewardObjEffect(specialRewardObjList);
        // Effects are switched off before the list is emptied, since the list is what tells
        // GameManager which objects carry them.
        specialRewardObjList.Clear();
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_TIME_LIMIT_SHOP_REWARD_ITEM_OBJECT_TAG,m_EventTimeLimitShopRewardList);
	}

	public void SetInfo (ENUM.EVENT_TYPE _eventType,string _eventId,string _activityKey) {
		eventId = _eventId;
		activityKey = _activityKey;
		RefreshUI(true);	
	}

	public void RefreshUI(bool firstTime=false)
	{
		// Only SetInfo passes true; purchase refreshes skip rebuilding rewards and re-reading the
		// base position.
		if(firstTime)
		{
			CreateRewardItemAndSetInfo();
			// Captured before any sold-out shift below; the parent resets the position from the
			// template before SetInfo for this reason.
			confirmBtnBaselocalPosition = confirmBtnObj.transform.localPosition;
			orignPriceText.text = string.Format(Localization.GetString("041000033"),timeLimitShopData.original_amount);
			buyOnceQuartzCostText.text = timeLimitShopData.amount.ToString();
		}
		// Shows remaining over limit; for example limit 5 with 2 bought gives "(3/5)".
		titleText.text = timeLimitShopData.name + string.Format("({0}/{1})",timeLimitShopData.limited_count - timeLimitShopData.buy_count,timeLimitShopData.limited_count);

		// When sold out the original price and quartz icon hide and the button label shows
		// instead.
		orignPriceText.transform.parent.gameObject.SetActive(timeLimitShopData.buy_count < timeLimitShopData.limited_count);
		confirmBtnObj.transform.Find("Text").gameObject.SetActive(timeLimitShopData.buy_count >= timeLimitShopData.limited_count);
		confirmBtnObj.transform.Find("Quartz").gameObject.SetActive(timeLimitShopData.buy_count < timeLimitShopData.limited_count);
		// Red point and buy effects need both stock left and quartz at least the single price.
		confirmBtnObj.transform.Find("RedPoint_Image").gameObject.SetActive(timeLimitShopData.buy_count < timeLimitShopData.limited_count && !(playerQuartz < timeLimitShopData.amount));

		OpenCanBuyEffect(timeLimitShopData.buy_count < timeLimitShopData.limited_count && !(playerQuartz < timeLimitShopData.amount));

		// Always computed from the stored base, so repeated refreshes never shift the button more
		// than 12 units.
		Vector3 confirmPos = confirmBtnBaselocalPosition;
		if(timeLimitShopData.buy_count >= timeLimitShopData.limited_count) 
		{
			confirmPos.y -= 12.0f;
			confirmBtnObj.transform.localPosition = confirmPos;
			Utility.SetColor(confirmBtnObj.transform,Color.gray);
		}
		else
		{
			confirmBtnObj.transform.localPosition = confirmPos;
			Utility.SetColor(confirmBtnObj.transform,Color.white);
		}
		// Special reward effects stay on only while the bundle can still be bought.
		MonoBehaviourSingleton<GameManager>.Instance.CheckEventSpecialRewardObjEffectActive(specialRewardObjList,timeLimitShopData.buy_count < timeLimitShopData.limited_count);
	}

	private void CreateRewardItemAndSetInfo()
	{
		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_TIME_LIMIT_SHOP_REWARD_ITEM_OBJECT_TAG,m_EventTimeLimitShopRewardList);
		foreach(var item in timeLimitShopData.reward_list)
        {
			GameObject m_obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(EVENT_TIME_LIMIT_SHOP_REWARD_ITEM_OBJECT_TAG,eventTimeLimitShopRewardObj,m_EventTimeLimitShopRewardList);
			// The true argument lets an inactive Item_OneSlot child be found.
			Item_OneSlot curItem = m_obj.GetComponentInChildren<Item_OneSlot>(true);
			if(item.reward_type == 2)
			{
				if(MonoBehaviourSingleton<DataManager>.Instance.GetItemType(item.reward_id) == (int)ENUM.ItemOneSlotType.unit || MonoBehaviourSingleton<DataManager>.Instance.GetItemType(item.reward_id) == (int)ENUM.ItemOneSlotType.UnitWithNoLv)
				{
					curItem.SetInfo(item.reward_id,item.quantity,item.reward_lv,(ENUM.ItemOneSlotType)item.reward_type).EnableLongPressShowItemDetail();
				}
				else
				{
					curItem.SetInfo(item.reward_id,item.quantity,(ENUM.ItemOneSlotType)item.reward_type).EnableLongPressShowItemDetail();
				}
			}
			else
			{
				curItem.SetInfo(item.reward_id,item.quantity,(ENUM.ItemOneSlotType)item.reward_type);
			}
            m_obj.SetActive(true);
            // Only rewards flagged reward_sp are tracked for the special effect.
            if (item.reward_sp)
            {
                specialRewardObjList.Add(m_obj);
            }
        }
	}

	private void OpenCanBuyEffect(bool open)
	{
		foreach(var obj in canBuyEffectObjArray)
		{
			obj.SetActive(open);
		}
	}
}
