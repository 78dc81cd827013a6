/*
 * Shows a furniture item's name, description, price and icon, and buys one unit of it. Payment
 * depends on f_source_type: 1 wood, 2 stone, 3 quartz, 4 a store product paid through the platform
 * purchase flow. A purchase either completes on the first response or, when the server asks for
 * confirmation, goes through API.Purchase and a result request. Both paths end in OnBought, which
 * updates cached house data and runs the optional callbacks given to SetInfo.
 */
using System.Collections.Generic;
using ElneRo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 家具商店的家具資訊: 名稱、說明、價格, 左右切換同分頁的家具, 購買 (木頭、石頭、水晶或商店付款); 買到的家具放進倉庫
/// </summary>
public class Popup_FurnitureInfo : GamePanel
{
	public Text nameText;
	public Text infoText;
	public Text priceText;
	public Image currencyImage;
	public RawImage iconRawImage;
	public GameObject buyButton;
	public Text buyText;
	public GameObject leftButton;
	public GameObject rightButton;
	public GameObject closeButton;

	private string m_ID;
	private MasterClass.Furniture_Data m_Data;
	private API.Product m_Product;
	/// <summary>
	/// Optional callbacks: paging with a direction, then a shop refresh and a follow-up action run
	/// after a purchase.
	/// </summary>
	private UnityAction<int> m_DirectionAction;
	private UnityAction m_RefreshAction;
	private UnityAction m_PurchaseAction;

	void Start()
	{
		EventListener.Get(buyButton).onClick = OnClick;
		EventListener.Get(leftButton).onClick = OnClick;
		EventListener.Get(rightButton).onClick = OnClick;
		EventListener.Get(closeButton).onClick = OnClick;
		buyText.text = Localization.GetString("805020279");
	}

	/// <summary>
	/// data: 家具ID, Furniture_Data, 分頁, 商店商品 (, 左右切換, 購買後重整商店, 購買後開啟倉庫)
	/// </summary>
	public override void SetInfo(params object[] data)
	{
		m_ID = Utility.LoadString(data[0], string.Empty);
		m_Data = data[1] as MasterClass.Furniture_Data;
		m_Product = data[3] as API.Product;
		// The three callbacks are read only when at least seven entries are passed; with fewer,
		// the fields keep whatever they already held.
		if (data.Length > 6)
		{
			m_DirectionAction = data[4] as UnityAction<int>;
			m_RefreshAction = data[5] as UnityAction;
			m_PurchaseAction = data[6] as UnityAction;
		}
		Refresh();
	}

	private void Refresh()
	{
		nameText.text = Localization.GetString(m_Data.f_name);
		infoText.text = Localization.GetString(m_Data.f_info);
		// Type 4 with a product shows the store's price string; otherwise it shows f_source_value,
		// e.g. 300 wood shows "300".
		priceText.text = (m_Data.f_source_type == 4 && m_Product != null) ? m_Product.price : m_Data.f_source_value.ToString();
		currencyImage.gameObject.SetActive(m_Data.f_source_type != 4);
		// Types 1 and 2 get the wood and rock icons and every other type gets the gem icon, which
		// type 4 keeps hidden.
		string currencyName = (m_Data.f_source_type == 1) ? "house_ui_icon_wood" : ((m_Data.f_source_type == 2) ? "house_ui_icon_rock" : "common_icon_gem");
		currencyImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(currencyName);
		// The icon object is activated only when the asset bundle load calls back.
		MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(m_Data.f_icon, iconRawImage, delegate { iconRawImage.gameObject.SetActive(true); });
	}

	private bool HasEnoughCurrency()
	{
		APIClass.House_Get_Me_House houseInfo = MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Get_Me_House();
		switch (m_Data.f_source_type)
		{
			case 1:
				return houseInfo.wood_point >= m_Data.f_source_value;
			case 2:
				return houseInfo.stone_point >= m_Data.f_source_value;
			case 3:
				return MonoBehaviourSingleton<DataManager>.Instance.GetPlayerTotalQuartz() >= m_Data.f_source_value;
			default:
				// Type 4 and any unknown type skip the local balance check and count as enough.
				return true;
		}
	}

	private void Buy()
	{
		if (!HasEnoughCurrency())
		{
			// A quartz shortfall offers a go-to-buy-quartz message; a wood or stone shortfall
			// shows a one-second toast.
			if (m_Data.f_source_type == 3)
			{
				MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("810000002"), MessageType.GotoBuyQuartz);
			}
			else
			{
				MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("805020330"), 1f);
			}
			return;
		}

		// Requests a quantity of one; a failed request stops here with no further steps.
		MonoBehaviourSingleton<GameAPI>.Instance.House_Buy_Furniture(m_ID, 1, delegate (bool isSuccess, int errorCode, object userData)
		{
			if (!isSuccess)
			{
				return;
			}
			APIClass.House_Buy_Furniture buy = MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Buy_Furniture();
			// Without confirmation, the response's buy_ids go straight to OnBought.
			if (!buy.is_need_confirm)
			{
				OnBought(buy.buy_ids);
				return;
			}
			APIClass.House_Buy_Furniture.Order_Info order = buy.order_info;
			// Store payment uses the order's product id, game order and server number; an unpaid
			// result stops before the result request.
			MonoBehaviourSingleton<API>.Instance.Purchase(order.product_id, order.gameorder, order.server_number, MonoBehaviourSingleton<GameAPI>.Instance.PlatformID, MonoBehaviourSingleton<GameAPI>.Instance.PUBLICKEY, delegate (bool isPaid, object purchaseData)
			{
				if (!isPaid)
				{
					return;
				}
				// Reports the paid game order and takes buy_ids from that result response.
				MonoBehaviourSingleton<GameAPI>.Instance.House_Buy_Furniture_Result(order.gameorder, delegate (bool isResultSuccess, int resultErrorCode, object resultData)
				{
					if (isResultSuccess)
					{
						OnBought(MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Buy_Furniture_Result().buy_ids);
					}
				});
			});
		});
	}

	/// <summary>
	/// 買到的家具放進倉庫, 扣掉木頭、石頭 (水晶重新查詢), 重整商店後開啟倉庫
	/// </summary>
	private void OnBought(string[] buyIDs)
	{
		APIClass.House_Get_Me_House houseInfo = MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Get_Me_House();
		// Wood and stone are subtracted from the cached house data, e.g. 500 wood minus 300 leaves
		// 200; quartz is queried again with an empty callback instead.
		if (m_Data.f_source_type == 1)
		{
			houseInfo.wood_point -= m_Data.f_source_value;
		}
		else if (m_Data.f_source_type == 2)
		{
			houseInfo.stone_point -= m_Data.f_source_value;
		}
		else if (m_Data.f_source_type == 3)
		{
			MonoBehaviourSingleton<GameAPI>.Instance.Player_Query_Quartz(delegate (bool isQuerySuccess, int queryErrorCode, object queryUserData) { });
		}

		Dictionary<string, string[]> idleDict = MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Get_Idle_Furniture().furnitures;
		// Appends the new ids to any already idle under this furniture id, starts an empty list on
		// the first purchase, and writes a new array back into the cached dictionary.
		List<string> idList = idleDict.ContainsKey(m_ID) ? new List<string>(idleDict[m_ID]) : new List<string>();
		idList.AddRange(buyIDs);
		idleDict[m_ID] = idList.ToArray();

		if (MonoBehaviourSingleton<GameManager>.Instance.onRoomRefresh != null)
		{
			MonoBehaviourSingleton<GameManager>.Instance.onRoomRefresh();
		}
		// Closes before the callbacks, so the refresh and purchase actions run with this popup
		// already gone.
		MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.FurnitureInfo);
		if (m_RefreshAction != null)
		{
			m_RefreshAction();
		}
		if (m_PurchaseAction != null)
		{
			m_PurchaseAction();
		}
	}

	private void OnClick(GameObject obj)
	{
		if (obj == closeButton)
		{
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
			MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.FurnitureInfo);
			return;
		}
		MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
		if (obj == buyButton)
		{
			Buy();
		}
		else if (obj == leftButton || obj == rightButton)
		{
			if (m_DirectionAction != null)
			{
				// Right passes +1 and left −1; without a direction callback the arrows only play
				// the sound.
				m_DirectionAction(obj == rightButton ? 1 : -1);
			}
		}
	}
}
