/*
 * Draws one entry of a scrolling soul list. SetSoulInfo only stores the record. After the entry
 * has stayed visible for more than one second, Update fills the slot, once per SetSoulInfo call.
 * Leaving view hides the slot at once and starts a three-second count that ends in
 * CleanItem_OneSlot2. A click on the row or on the slot hands the soul to the SoulSelect popup and
 * lights this entry's frame.
 */
using UnityEngine;
using UnityEngine.UI;
using APIClass;
using ElneRo;
using ENUM;

public class SoulListObj : MonoBehaviour, IReset
{
	public GameObject soul_Obj;
	public GameObject onEquip_Obj;
	public Text onEquip_Text;
	public GameObject selectFrame_Obj;

	Player_Get_Soul_List.Soul_Data mSoul = null;
	bool m_isEquip;
	bool isAlreadySet = false;
	bool isVisible = false;
	bool startCountInvisible = false;
	/// <summary>
	/// Seconds out of view before CleanItem_OneSlot2 runs.
	/// </summary>
	const float cleanTime = 3.0f;
	float countTime = 0.0f;
	float countSetinfoTime = 0.0f;

	void Start()
	{
		onEquip_Text.text = Localization.GetString("030000030");
		EventListenerScroll.Get(base.gameObject).onClick = OnClick;
	}
	public void Reset()
	{
		soul_Obj.GetComponent<Item_OneSlot>().Reset();
	}
	void Update()
	{
		if(startCountInvisible)
		{
			countTime += Time.deltaTime;
			if(countTime >= cleanTime)
			{
				CleanItem_OneSlot2();
			}
		}
		if(mSoul != null && isVisible)
		{
			countSetinfoTime += Time.deltaTime;
			// The one-second delay skips entries that only pass briefly through view.
			if(!isAlreadySet && countSetinfoTime > 1.0f)
			{
				SetDetail();
				countSetinfoTime = 0.0f;
			}
			soul_Obj.SetActive(true);
		}
	}


	public void SetSoulInfo(Player_Get_Soul_List.Soul_Data mdata, bool isEquip)
	{
		mSoul = mdata;
		m_isEquip = isEquip;
		isAlreadySet = false;
	}

	public void SetDetail()
	{
		soul_Obj.GetComponent<Item_OneSlot>().SetInfo(mSoul.item_id, 0, mSoul.star, ItemOneSlotType.Item, Click);
		onEquip_Obj.SetActive(m_isEquip);
		// Filling the slot clears the selection frame.
		SetFrame(false);
		isAlreadySet = true;
	}

	void OnClick(GameObject btn)
	{
		PanelManager.Instance.GetPopPanelScript<Popup_SoulSelect>(PopPanelType.SoulSelect).SetTargerSoul(mSoul);
		SetFrame(true);
	}

	public void Click()
	{
		PanelManager.Instance.GetPopPanelScript<Popup_SoulSelect>(PopPanelType.SoulSelect).SetTargerSoul(mSoul);
		SetFrame(true);
	}
	public void SetFrame(bool isOn)
	{
		selectFrame_Obj.SetActive(isOn);
	}

	public void CleanItem_OneSlot2()
	{
		soul_Obj.SetActive(false);
		startCountInvisible = false;
	}

	void OnBecameVisible() {
		startCountInvisible = false;
		countTime = 0.0f;
		isVisible = true;
	}

	void OnBecameInvisible() {
		startCountInvisible = true;
		soul_Obj.SetActive(false);
		isVisible = false;
	}

}
