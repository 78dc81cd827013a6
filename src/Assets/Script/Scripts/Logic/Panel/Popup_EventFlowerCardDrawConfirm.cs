/*
 * Asks the player to confirm an event flower card draw and can remember a "don't remind today"
 * choice. SetInfo takes an activity id and a callback, then fills the content text with the next
 * cost and today's draw count from the cached API data. The tick box toggles its image. Confirm
 * saves the current day of the month when the tick is shown, closes the popup and then runs the
 * callback. Cancel closes without running it, and OnOut hides the tick so each opening starts
 * unticked.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using APIClass;
using ENUM;
using CodeStage.AntiCheat.ObscuredTypes;
using ElneRo;

public class Popup_EventFlowerCardDrawConfirm : GamePanel {
	/// <summary>
	/// 標題
	/// </summary>
	public Text titleText;
	/// <summary>
	/// 文字
	/// </summary>
	public Text contentText;
	/// <summary>
	/// 標題
	/// </summary>
	public Text todayNotHintTitleText;
	/// <summary>
	/// 打勾底圖
	/// </summary>
	public GameObject tickBgObj;
	/// <summary>
	/// 打勾圖片
	/// </summary>
	public GameObject tickImageObj;
	/// <summary>
	/// 取消按鈕
	/// </summary>
	public GameObject cancelBtnObj;
	/// <summary>
	/// 取消文字
	/// </summary>
	public Text cancelText;
	/// <summary>
	/// 確認按鈕
	/// </summary>
	public GameObject confirmBtnObj;
	/// <summary>
	/// 確認文字
	/// </summary>
	public Text confirmText;
	/// <summary>
	/// 點選之後
	/// </summary>
	UnityAction click_action;
	/// <summary>
	/// 活動id
	/// </summary>
	string activity_id;
	/// <summary>
	/// Awake時
	/// </summary>
	private void Awake()
	{
		RegisterBtnsEvent();
		SetUILocalizationLabel();
	}
	/// <summary>
	/// 註冊按鈕
	/// </summary>
	private void RegisterBtnsEvent()
	{
		EventListener.Get(tickBgObj).onClick = OnClickFunction;
		EventListener.Get(cancelBtnObj).onClick = OnClickFunction;
		EventListener.Get(confirmBtnObj).onClick = OnClickFunction;
	}
	/// <summary>
	/// 設定文字
	/// </summary>
	private void SetUILocalizationLabel()
	{
		titleText.text = Localization.GetString("041000215");
		todayNotHintTitleText.text = Localization.GetString("041000216");
		cancelText.text = Localization.GetString("016000006");
		confirmText.text = Localization.GetString("016000005");
	}
	/// <summary>
	/// 設定資訊
	/// </summary>
	/// <param name="_data"></param>
	public override void SetInfo(params object[] _data)
	{
		// Expects the activity id at index 0 and a UnityAction at index 1; any other type at index
		// 1 throws InvalidCastException on the cast.
		activity_id = _data[0].LoadString();
		click_action = (UnityAction)_data[1];
		SetContextText();
	}
	/// <summary>
	/// 設定OnOut時
	/// </summary>
	protected override void OnOut()
	{
		tickImageObj.SetActive(false);
	}
	/// <summary>
	/// 按鈕點選時
	/// </summary>
	/// <param name="clickedObj"></param>
	public void OnClickFunction(GameObject clickedObj)
	{
		// Cancel plays the close sound; the tick box and confirm play the common sound.
		string se = (clickedObj == cancelBtnObj) ? CONST.SE_Close : CONST.SE_Common;
		AudioManager.Instance.PlayEffect(se);
		if (clickedObj == tickBgObj)
		{
			tickImageObj.SetActive(!tickImageObj.activeSelf);
			return;
		}
		if (clickedObj == cancelBtnObj)
		{
			PanelManager.Instance.ClosePopPanel(PopPanelType.EventFlowerCardDrawConfirm);
			return;
		}
		if (clickedObj == confirmBtnObj)
		{
			if (tickImageObj.activeSelf)
			{
				// The key joins the constant prefix, the player uid and the activity id, so the
				// choice is kept per player and per activity. The value is only the day of the
				// month, for example 15, not a full date.
				ObscuredPrefs.SetInt(CONST.Player_Perfs_Key_Event_Flower_Card_Skip_Draw_Confirm + CONST.Player_Uid + activity_id, DateTime.Now.Day);
			}
			// The popup closes before the callback runs, so whatever the callback opens is not
			// covered by this popup.
			PanelManager.Instance.ClosePopPanel(PopPanelType.EventFlowerCardDrawConfirm);
			click_action();
			return;
		}
	}
	/// <summary>
	/// 設定文字
	/// </summary>
	private void SetContextText()
	{
		Event_Get_Activity_Flowercard_Sequence apiData = GameAPI.Instance.GetEvent_Get_Activity_Flowercard_Sequence();
		// The currency_type is cast to the Currency enum and passed by name, followed by the
		// amount and today's draw count, as the format arguments of the localized string.
		contentText.text = Localization.GetString("041000217", ((Currency)(apiData.next_cost.currency_type)).ToString(), apiData.next_cost.amount , apiData.draw_count_today);
	}
}
