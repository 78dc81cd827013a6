using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ENUM;
using ElneRo;

public class Popup_DrawLotsItemConfirm : GamePanel {
	/// <summary>
	/// 標題
	/// </summary>
	public Text titleText;
	/// <summary>
	/// 文字
	/// </summary>
	public Text contentText;
	/// <summary>
	/// 道具
	/// </summary>
	public Item_OneSlot itemOneSlot;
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
	/// 使用的道具
	/// </summary>
	string item_id;
	/// <summary>
	/// 確認之後
	/// </summary>
	UnityAction click_action;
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
		EventListener.Get(cancelBtnObj).onClick = OnClickFunction;
		EventListener.Get(confirmBtnObj).onClick = OnClickFunction;
	}
	/// <summary>
	/// 設定文字
	/// </summary>
	private void SetUILocalizationLabel()
	{
		titleText.text = Localization.GetString("016000012");
		cancelText.text = Localization.GetString("016000006");
		confirmText.text = Localization.GetString("016000005");
	}
	/// <summary>
	/// 設定資訊 0:道具id 1:確認後的動作
	/// </summary>
	/// <param name="_data"></param>
	public override void SetInfo(params object[] _data)
	{
		item_id = _data[0].LoadString();
		click_action = (UnityAction)_data[1];
		int have = DataManager.Instance.GetPlayerItem(item_id);
		itemOneSlot.SetInfo(item_id, have, ItemOneSlotType.Item);
		contentText.text = Localization.GetString("041000392", DataManager.Instance.GetItemName(item_id), have);
	}
	/// <summary>
	/// 按鈕點選時
	/// </summary>
	/// <param name="clickedObj"></param>
	public void OnClickFunction(GameObject clickedObj)
	{
		string se = (clickedObj == cancelBtnObj) ? CONST.SE_Close : CONST.SE_Common;
		AudioManager.Instance.PlayEffect(se);
		PanelManager.Instance.ClosePopPanel(PopPanelType.DrawLotsItemConfirm);
		if (clickedObj == confirmBtnObj)
		{
			click_action();
		}
	}
}
