using System.Collections.Generic;
using ElneRo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Shows a time-limited shop event tab. GetDataFromServer fetches the shop sale list for event_id.
/// Initial clears earlier content, sets the title, downloads the banner and spawns one pooled
/// Event_TimeLimitShop_OneSlot per key in activity_reward_list. Update refreshes the countdown each
/// frame and, once time runs out, asks Event_Main to reset its tabs with this event locked.
/// </summary>
public class Event_TimeLimitShop : EventInfo,IReset,IInitial {

	public GameObject eventTimeLimitShopOneSlotObj;
	public GameObject helpBtnObj;
	public Image bannerImage;
	public Text titleText;
	public Text remainingTimeText;

	private List<GameObject> m_EventTimeLimitShopObjList = new List<GameObject>();
	private readonly string EVENT_TIME_LIMIT_SHOP_ONESLOT_OBJECT_TAG = "EVENT_TIME_LIMIT_SHOP_ONESLOT_OBJECT_TAG";

	/// <summary>
	/// Read from the GameAPI cache on every access, so it always reflects the latest response.
	/// </summary>
	private APIClass.Event_Get_Shop_Sale_List.Shop_Activity_Data timeLimitShopData { get { return MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Shop_Sale_List().shop_activity_data; } }

	void Awake () {
		RegisterBtnsEvent();
	}

	private void RegisterBtnsEvent () {

		EventListener.Get(helpBtnObj).onClick = OnClickFunction;
	}

	public void OnClickFunction(GameObject clickedObj) {

		if(clickedObj == helpBtnObj) {

			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
			MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, timeLimitShopData.help);
			MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
		}
	}

	public void Reset () {

		bannerImage.sprite = null;
		// The banner stays invisible until a later download's callback sets alpha back to 1.
		Utility.SetAlpha(bannerImage.transform,0,null);
		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_TIME_LIMIT_SHOP_ONESLOT_OBJECT_TAG,m_EventTimeLimitShopObjList);
	}

	public void Initial(params object[] data) {

		// Reset runs first so repeated Initial calls do not stack rows or show an old banner.
		Reset();
		SetBanner();
		CreateOneSlotObjsAndSetInfo();
	}

    private void CreateOneSlotObjsAndSetInfo()
    {
        foreach (var item in timeLimitShopData.activity_reward_list.Keys)
        {
            GameObject m_obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(EVENT_TIME_LIMIT_SHOP_ONESLOT_OBJECT_TAG, eventTimeLimitShopOneSlotObj, m_EventTimeLimitShopObjList);
            // A pooled slot may have its button shifted down when sold out; restoring the template
            // position before SetInfo makes the slot record the unshifted base position.
            m_obj.transform.Find("ConfirmButton").localPosition = eventTimeLimitShopOneSlotObj.transform.Find("ConfirmButton").localPosition;
            m_obj.GetComponent<Event_TimeLimitShop_OneSlot>().SetInfo(event_type, event_id, item);
            m_obj.SetActive(true);
        }
    }

    private void SetBanner () {

		titleText.text = Localization.GetString(timeLimitShopData.banner_title);
		MonoBehaviourSingleton<DownloadManager>.Instance.DownloadPictureAsSpriteFromUrl(timeLimitShopData.activity_img_url, bannerImage, () =>
		{
			Utility.SetAlpha(bannerImage.transform, 1,null);
		}); 
	}
	
	// Update is called once per frame
	void Update () {
		CheckTimeLeft();
	}

	private void CheckTimeLeft()
	{
		// Skipped when there is no data or the end time is 0.
		if(timeLimitShopData != null && timeLimitShopData.activity_end_at!=0)
		{
			CLASS.TimeLeftInfo timeLeftInfo = MonoBehaviourSingleton<GameManager>.Instance.CheckTimeLeft(timeLimitShopData.activity_end_at,true);
			if(timeLeftInfo.timeOut)
			{
				var refData = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Event_Main>(ENUM.GamePanelType.Event, ENUM.PanelType.Main);
				var lockTabId = event_id;
				// Update keeps calling this every frame for as long as the timed-out panel stays
				// active.
				refData.ResetTabs(false, lockTabId);
			}
			else
			{
				remainingTimeText.text = string.Format(Localization.GetString("041000001"), timeLeftInfo.displayString);
			}
		}
	}

	public override void GetDataFromServer(UnityAction postCompleteAction, UnityAction postSuccessAction)
	{
		MonoBehaviourSingleton<GameAPI>.Instance.Event_Get_Shop_Sale_List(event_id, (isSuccess, errorCode, userData) =>
		{
			if (isSuccess)
			{
				// postSuccessAction runs only on success, and always before postCompleteAction,
				// which runs either way.
				postSuccessAction();
			}
			postCompleteAction();
		});
	}
}
