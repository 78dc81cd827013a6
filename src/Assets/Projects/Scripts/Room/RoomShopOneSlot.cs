/*
 * Fills one shop slot. Items with f_source_type 4 show the store currency and price when a product
 * is supplied; all others show f_source_value with a wood, rock or gem icon. The slot also shows
 * the quality frame and icon, a new badge only in the Hot tab, and a sold-out mark once the owned
 * count reaches buy_limit. Room_Shop reads Index back to find which item was clicked.
 */
using UnityEngine;
using ElneRo;
using System;
using UnityEngine.UI;

public class Room_Shop_One_Slot : MonoBehaviour
{
	public Text nameText;
	public Text currencyText;
	public Text priceText;
	public Image currencyImage;
	public Image frameImage;
	public RawImage iconRawImage;
	public GameObject newObj;
	public GameObject soldOutObj;
	
	private int m_Index;
	private string m_ID;
	private bool m_SoldOut;

	public int Index
	{
		get { return m_Index; }
	}

	public string ID
	{
		get { return m_ID; }
	}

	public bool SoldOut
	{
		get { return m_SoldOut; }
	}

	public void SetInfo(int index, string id, MasterClass.Furniture_Data data, Room.FurnitureType type, API.Product product)
	{
		m_Index = index;
		m_ID = id;

		nameText.text = Localization.GetString(data.f_name);

		// Source type 4 marks a store-priced item, and only those show the currency text; without
		// a product they fall back to f_source_value.
		currencyText.gameObject.SetActive(data.f_source_type == 4);
		if (currencyText.gameObject.activeSelf && product != null)
		{
			currencyText.text = product.currencyCode;
			priceText.text = product.price;
		}
		else
		{
			currencyText.text = string.Empty;
			priceText.text = data.f_source_value.ToString();
		}

		currencyImage.gameObject.SetActive(data.f_source_type != 4);
		// 1 uses the wood icon, 2 the rock icon and any other value the gem icon; the icon is
		// hidden for type 4.
		var curName = (data.f_source_type == 1) ? "house_ui_icon_wood" : ((data.f_source_type == 2) ? "house_ui_icon_rock" : "common_icon_gem");
		currencyImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(curName);

		var frameName = "frame_item" + data.f_quality.ToString();
		frameImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(frameName);
		MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(data.f_icon, iconRawImage, delegate { iconRawImage.gameObject.SetActive(true); });

		newObj.SetActive(data.is_new && type == Room.FurnitureType.Hot);

		// Counts copies placed in every house plus those in idle inventory. For example, 1 placed
		// and 2 idle make 3, which reaches a buy_limit of 3.
		var itemNum = 0;
		var houseDict = MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Get_Me_House().house_data;
		foreach (var houseKey in houseDict.Keys)
		{
			var house = houseDict[houseKey];
			var itemDict = house.items;
			foreach (var itemKey in itemDict.Keys)
			{
				if (itemDict[itemKey].item_id.Equals(id))
					itemNum++;
			}
		}

		var inventoryDict = MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Get_Idle_Furniture().furnitures;
		foreach (var inventoryKey in inventoryDict.Keys)
		{
			if (inventoryKey.Equals(id))
				itemNum += inventoryDict[inventoryKey].Length;
		}

		// A buy_limit of 0 or less marks the item sold out even when none are owned.
		m_SoldOut = itemNum >= data.buy_limit;
		soldOutObj.SetActive(m_SoldOut);
		if (soldOutObj.activeSelf)
		{
			var limitText = Utility.GetComponent<Text>(soldOutObj, "SoldOut/Text");
			limitText.text = Localization.GetString("026000012");
		}
	}
}
