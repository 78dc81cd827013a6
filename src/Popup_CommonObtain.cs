using ElneRo;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// UI for Common Obtain.
/// </summary>
public class Popup_CommonObtain : GamePanel
{
	/// <summary>
	/// The stored fan prefab.
	/// </summary>
	public GameObject fan_Obj;

	/// <summary>
	/// The stored flower prefab.
	/// </summary>
	public GameObject flower_Obj;

	/// <summary>
	/// The stored light prefab.
	/// </summary>
	public GameObject light_Obj;

	/// <summary>
	/// The stored grid layout object.
	/// </summary>
	public GameObject item_grid_layout_obj;

	/// <summary>
	/// The stored item prefab.
	/// </summary>
	public GameObject item_Obj;

	/// <summary>
	/// The stored skip object.
	/// </summary>
	public GameObject skip_Obj;

	/// <summary>
	/// The stored confirm object.
	/// </summary>
	public GameObject confirm_Obj;

	// add ScrollRect for auto scroll to right when obtain items > 7
	/// <summary>
	/// The stored scroll rect.
	/// </summary>
	public ScrollRect scroll_rect;

	/// <summary>
	/// The object used to control particle and item object.
	/// </summary>
	public GameObject main_Obj;

	/// <summary>
	/// The stored transform of light.
	/// </summary>
	public Transform light_Transform;

	/// <summary>
	/// The stored middle rectangle transform.
	/// </summary>
	public RectTransform middle_Rect;

	/// <summary>
	/// The stored top light rectangle transform.
	/// </summary>
	public RectTransform topLight_Rect;

	/// <summary>
	/// The stored bottom light rectangle transform.
	/// </summary>
	public RectTransform botLight_Rect;

	/// <summary>
	/// The text of congrat part.
	/// </summary>
	public Text congrat_Text;

	/// <summary>
	/// The text of description part.
	/// </summary>
	public Text description_Text;

	/// <summary>
	/// The particle.
	/// </summary>
	public ParticleSystem particle;

	/// <summary>
	/// Name of fan object.
	/// </summary>
	private const string FAN_OBJ_NAME = "Popup_CommonObtain_Fan_Obj";

	/// <summary>
	/// Name of light object.
	/// </summary>
	private const string LIGHT_OBJ_NAME = "Popup_CommonObtain_Light_Obj";

	/// <summary>
	/// Name of item object.
	/// </summary>
	private const string ITEM_OBJ_NAME = "Popup_CommonObtain_Item_Obj";

	/// <summary>
	/// The lenth used to stretch.
	/// </summary>
	private const float LENTH = 2500f;

	/// <summary>
	/// The list of fan.
	/// </summary>
	private List<GameObject> m_FanObjList = new List<GameObject>();

	/// <summary>
	/// The list of light.
	/// </summary>
	private List<GameObject> m_LightObjList = new List<GameObject>();

	/// <summary>
	/// The list of item.
	/// </summary>
	private List<GameObject> m_ItemObjList = new List<GameObject>();

	/// <summary>
	/// The flower transform list.
	/// </summary>
	private List<Transform> m_FlowerTransList = new List<Transform>();

	/// <summary>
	/// The stored light sequence.
	/// </summary>
	private Sequence m_LightSequence;

	/// <summary>
	/// The stored item sequence.
	/// </summary>
	private Sequence m_ItemSequence;

	/// <summary>
	/// The list of sequence.
	/// </summary>
	private List<Sequence> m_SequenceList = new List<Sequence>();

	/// <summary>
	/// Flag to check if skip is available.
	/// </summary>
	private bool m_CanSkip;

	/// <summary>
	/// Flag to chek if skip is pressed.
	/// </summary>
	private bool m_IsSkip;

	/// <summary>
	/// Flag to chek if confirm button can be clicked or not.
	/// </summary>
	private bool m_CanConfirm;

	/// <summary>
	/// The item information array.
	/// </summary>
	private CLASS.ItemInfo[] itemInfoArray;

	/// <summary>
	/// Flag to check if refreash local player item data or not.
	/// </summary>
	private bool refreshLocalPlayerItemData;

	/// <summary>
	/// The action after click on confirm button.
	/// </summary>
	private UnityAction actionAfterClickOK;

	/// <summary>
	/// The list of master data.
	/// </summary>
	private List<ENUM.MasterData> masterDataList = new List<ENUM.MasterData>();

	/// <summary>
	/// The item data.
	/// </summary>
	private Dictionary<string, MasterClass.Item_Data> item_data;

	/// <summary>
	/// The character data.
	/// </summary>
	Dictionary<string, MasterClass.Character_Data> character_data;

	/// <summary>
	/// Sets the master data.
	/// </summary>
	private void SetMasterData()
	{
		item_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Item_Data>>(ENUM.MasterData.item_data, masterDataList);
		character_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Character_Data>>(ENUM.MasterData.character_data, masterDataList);
	}

	private void Awake()
	{
		Utility.GetComponent<Text>(gameObject: this.confirm_Obj, componentName: "Confirm_Text").text = Localization.GetString(_key: "016000005");
		description_Text.text = Localization.GetString(_key: "016000019");
	}

	public override void SetInfo(params object[] _data)
	{
		refreshLocalPlayerItemData = Utility.LoadBool(_data[0], false);
		actionAfterClickOK = (UnityAction)_data[1];
	}



	public override void In()
	{
		SetMasterData();
		confirm_Obj.transform.localScale = Vector3.zero;
		confirm_Obj.SetActive(false);
		itemInfoArray = DataManager.Instance.commonObtainItemInfoArray;
		base.In();
	}

	protected override void OnIn()
	{
		CheckRefreshLocalPlayerItemData();
		PopulateFan();
		RearrangeFlower(type: "Flowers", targetList: m_FlowerTransList);
	}

	protected override void OnOut()
	{
		if (m_LightSequence != null)
			m_LightSequence.Kill();
		Reset();
	}

	// add onClick event to skip and confirm buttons
	private void Start()
	{
		EventListener.Get(gameObject: skip_Obj).onClick = OnClick;
		EventListener.Get(gameObject: confirm_Obj).onClick = OnClick;
	}

	// rotate light
	private void Update()
	{
		light_Transform.Rotate(axis: new Vector3(0f, 0f, -1f), angle: 0.5f);
	}

	/// <summary>
	/// Rearrange flower list.
	/// </summary>
	/// <param name="type">Type.</param>
	/// <param name="targetList">Target list.</param>
	private void RearrangeFlower(string type, List<Transform> targetList)
	{
		targetList.Clear();
		GameObject holder = Utility.GetGameObject(gameObject: main_Obj, name: type);

		while (targetList.Count < 6)
		{
			int randomIndex = UnityEngine.Random.Range(0, holder.transform.childCount);
			Transform randomTransform = holder.transform.GetChild(index: randomIndex);
			if (!targetList.Contains(item: randomTransform))
				targetList.Add(item: randomTransform);
		}
	}

	/// <summary>
	/// Create new DOTween sequence.
	/// </summary>
	/// <returns>New DOTween sequence.</returns>
	private Sequence NewSequence()
	{
		Sequence target = DOTween.Sequence();
		if (m_SequenceList.Contains(item: target) == false)
			if (m_IsSkip == false) { m_SequenceList.Add(item: target); }
		return target;
	}

	/// <summary>
	/// Populates the fan animation.
	/// </summary>
	private void PopulateFan()
	{
		Reset();
		PopulateLight();
		Sequence sequence = NewSequence();

		// can skip after 0.5 sec
		sequence.AppendInterval(interval: 0.5f).AppendCallback(() =>
		{
			m_CanSkip = true;
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_re");

			MainAnimation();
			FlowerAnimation(index: 0, targetList: m_FlowerTransList);
			FanAnimation(index: 0);
		});
	}

	/// <summary>
	/// Populates the light.
	/// </summary>
	private void PopulateLight()
	{
		// spawn, arrange and set active to 12 light
		for (int i = 0; i < 12; i++)
		{
			GameObject lightObj = PoolManager.Instance.SpawnInList(LIGHT_OBJ_NAME, light_Obj, m_LightObjList);
			lightObj.transform.localPosition = Vector3.zero;
			lightObj.transform.localScale = new Vector3(1f, 1f, 1f);
			lightObj.transform.localRotation = Quaternion.Euler(euler: new Vector3(0, 0, i * 30));
			lightObj.SetActive(true);
		}
		Utility.SetAlpha(tran: this.light_Transform);
	}

	/// <summary>
	/// Populates the item.
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="max">Max.</param>
	/// <param name="duration">Duration.</param>
	private void PopulateItem(int index, int max, float duration)
	{
		Sequence sequence = NewSequence();
		if (index > 6)
			duration = 0f;
		sequence.AppendInterval(interval: duration).AppendCallback(() =>
		{

			GameObject itemObj = PoolManager.Instance.SpawnInList(ITEM_OBJ_NAME, item_Obj, m_ItemObjList);

			// put item layout to the first
			if (index == 0)
				this.item_grid_layout_obj.SetActive(true);
			if (index <= 6)
				itemObj.transform.SetParent(p: this.item_grid_layout_obj.transform);
			Item_OneSlot item = itemObj.GetComponent<Item_OneSlot>();
			CLASS.ItemInfo itemInfo = itemInfoArray[index];
			if (itemInfo.type == ENUM.ItemOneSlotType.Item)
			{
				if (item_data.ContainsKey(key: itemInfo.id) == false)
				{
					if (index > 6)
						StartCoroutine(routine: MoveScrollRect());
					if (index + 1 < max)
					{
						index++;
						PopulateItem(index: index, max: max, duration: duration);
					}
					else
						this.BottomAnimation();
					return;
				}
				if (DataManager.Instance.GetItemType(itemInfo.id) == 6
					|| DataManager.Instance.GetItemType(itemInfo.id) == 4)
				{
					item.SetInfo(itemInfo.id, itemInfo.count, itemInfo.lv, itemInfo.type, null).EnableLongPressShowItemDetail();
					itemObj.SetActive(true);
				}
				else
				{
					item.SetInfo(itemInfo.id, itemInfo.count, itemInfo.type).EnableLongPressShowItemDetail();
					itemObj.SetActive(true);
				}
			}
			else
			{
				item.SetInfo(itemInfo.id, itemInfo.count, itemInfo.type);
				itemObj.SetActive(true);
			}
			if (index > 6)
				StartCoroutine(routine: MoveScrollRect());
			if (index + 1 < max)
			{
				index++;
				PopulateItem(index: index, max: max, duration: duration);
			}
			else
				this.BottomAnimation();
		});
		this.CheckSequence(targetSequence: sequence);
	}

	// when item objects stack add ScrollRect to move to right
	public System.Collections.IEnumerator MoveScrollRect()
	{
		yield return 0;
		scroll_rect.horizontalNormalizedPosition = 1;
	}

	/// <summary>
	/// Reset all info.
	/// </summary>
	private void Reset()
	{
		m_CanConfirm = false;
		this.skip_Obj.SetActive(true);
		m_SequenceList.Clear();
		PoolManager.Instance.DespawnList(FAN_OBJ_NAME, this.m_FanObjList);
		PoolManager.Instance.DespawnList(LIGHT_OBJ_NAME, this.m_LightObjList);
		PoolManager.Instance.DespawnList(ITEM_OBJ_NAME, this.m_ItemObjList);
		this.item_grid_layout_obj.SetActive(false);
		Utility.SetAlpha(tran: this.congrat_Text.transform);
		this.congrat_Text.transform.localScale = Vector3.zero;
		this.light_Transform.gameObject.SetActive(false);
		this.light_Transform.transform.localScale = Vector3.zero;
		Utility.SetAlpha(tran: this.light_Transform);
		this.middle_Rect.sizeDelta = new Vector2(0f, 433f);
		Utility.SetAlpha(tran: this.topLight_Rect.transform);
		Utility.SetAlpha(tran: this.botLight_Rect.transform);
		this.topLight_Rect.anchoredPosition = new Vector2(0, 10f);
		this.botLight_Rect.anchoredPosition = new Vector2(LENTH, -10f);
		this.main_Obj.transform.localPosition = Vector3.zero;
		Utility.SetAlpha(tran: this.description_Text.transform);
		Utility.SetAlpha(tran: this.flower_Obj.transform);

		DOTween.Kill(this.light_Transform);
	}

	public override void Out(UnityAction action)
	{
		MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(masterDataList);
		base.Out(action: action);
	}

	/// <summary>
	/// Completes the sequence.
	/// </summary>
	private void CompleteSequence()
	{
		// Complete all sequence

		foreach (Sequence one in m_SequenceList)
			if (one != null && one.IsPlaying())
				one.Complete(withCallbacks: true);
		m_SequenceList.Clear();
	}

	/// <summary>
	/// Checks the sequence.
	/// </summary>
	/// <param name="targetSequence">Sequence.</param>
	private void CheckSequence(Sequence targetSequence)
	{
		if (m_IsSkip && targetSequence.IsPlaying())
			targetSequence.Complete(withCallbacks: true);
	}

	/// <summary>
	/// Skip this instance.
	/// </summary>
	private void Skip()
	{
		CompleteSequence();
		m_IsSkip = false;
	}

	/// <summary>
	/// Fan animation.
	/// </summary>
	private void FanAnimation(int index)
	{
		float oldRotationZ;
		if (index == 0)
			oldRotationZ = 70;
		else
			oldRotationZ = 70 - (index - 1) * 10;
		float rotationZ = 70 - (index) * 10;
		GameObject fanObj = PoolManager.Instance.SpawnInList(FAN_OBJ_NAME, fan_Obj, m_FanObjList);
		fanObj.transform.localRotation = Quaternion.Euler(euler: new Vector3(0, 0, oldRotationZ));
		fanObj.transform.localPosition = Vector3.zero;
		fanObj.transform.localScale = new Vector3(1f, 1f, 1f);
		fanObj.SetActive(true);

		Sequence sequence = NewSequence();
		sequence.Append(this.m_FanObjList[index].transform.DORotate(endValue: new Vector3(0, 0, rotationZ), duration: 0.01f).SetEase(Ease.OutBack)).AppendCallback(() =>
		{

			if (index + 1 < 15)
			{
				index++;
				FanAnimation(index: index);
			}
			else
			{
				TextAnimation();
				LightScaleAnimation();
			}
		});
		this.CheckSequence(targetSequence: sequence);
	}

	/// <summary>
	/// Main animation.
	/// </summary>
	private void MainAnimation()
	{
		Sequence sequence = NewSequence();
		sequence.Append(this.main_Obj.transform.DOScale(new Vector3(1.5f, 1.5f, 1f), 0.5f)).AppendCallback(() =>
		{
			// on play particle
			this.particle.gameObject.SetActive(true);
			this.particle.Play();
		}).Append(this.main_Obj.transform.DOScale(new Vector3(1f, 1f, 1f), 0.25f).SetEase(Ease.OutBack));
		this.CheckSequence(targetSequence: sequence);
	}

	/// <summary>
	/// Texts the animation.
	/// </summary>
	private void TextAnimation()
	{
		// increase alpha by 0.25 sec and at the same time increase scalse, then set scale to normal again
		float alpha = 0f;
		Sequence sequence = NewSequence();
		sequence.Append(this.congrat_Text.transform.DOScale(new Vector3(1.5f, 1.5f, 1f), 0.25f))
			.Join(DOTween.To(getter: () => alpha, setter: (float x) => alpha = x, 1f, 0.25f).SetEase(Ease.OutBack).OnUpdate(action: () => { Utility.SetAlpha(tran: this.congrat_Text.transform, alpha: alpha); }))
			.Append(this.congrat_Text.transform.DOScale(new Vector3(1f, 1f, 1f), 0.25f).SetEase(Ease.OutBack)).AppendCallback(() =>
		{
			TopAnimation();
			MainAnimation();
		});
		this.CheckSequence(targetSequence: sequence);
	}

	/// <summary>
	/// Flower animation.
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="targetList">Target list.</param>
	private void FlowerAnimation(int index, List<Transform> targetList)
	{
		float alpha = 0f;
		float duration = UnityEngine.Random.Range(0.01f, 0.05f);
		Sequence sequence = NewSequence();
		sequence.Append(DOTween.To(getter: () => alpha, setter: (float x) => alpha = x, 1.5f, duration).OnUpdate(action: () =>
		{
			Utility.SetAlpha(tran: targetList[index], alpha: alpha);
			targetList[index].localScale = new Vector3(alpha, alpha, 1f);
		}))
			.Append(DOTween.To(getter: () => alpha, setter: (float x) => alpha = x, 1f, duration).SetEase(Ease.OutBack).OnUpdate(action: () =>
		{
			targetList[index].localScale = new Vector3(alpha, alpha, 1f);
		})).AppendCallback(() =>
		{
			if (index + 1 < 6)
			{
				index++;
				FlowerAnimation(index: index, targetList: targetList);
			}
		});
		this.CheckSequence(targetSequence: sequence);
	}

	/// <summary>
	/// Light scale animation.
	/// </summary>
	private void LightScaleAnimation()
	{
		this.light_Transform.gameObject.SetActive(true);
		float alpha = 0f;
		Sequence sequence = NewSequence();
		sequence.Append(this.light_Transform.DOScale(new Vector3(2f, 2f, 1f), 0.25f))
			.Join(DOTween.To(getter: () => alpha, setter: (float x) => alpha = x, 1f, 0.25f).SetEase(Ease.OutBack).OnUpdate(action: () => { Utility.SetAlpha(tran: this.light_Transform, alpha: alpha); }))
			.Append(this.light_Transform.DOScale(new Vector3(1.5f, 1.5f, 1f), 0.25f).SetEase(Ease.OutBack));
		this.CheckSequence(targetSequence: sequence);
	}

	/// <summary>
	/// Top animation.
	/// </summary>
	private void TopAnimation()
	{
		RectTransform rect = this.main_Obj.GetComponent<RectTransform>();
		Sequence sequence = NewSequence();
		sequence.AppendInterval(interval: 0.25f).Append(rect.DOAnchorPosY(355f, 0.25f).SetEase(Ease.OutBack)).AppendCallback(() =>
		{
			MiddleAnimation();
		});
		this.CheckSequence(targetSequence: sequence);
	}

	/// <summary>
	/// Middle animation.
	/// </summary>
	private void MiddleAnimation()
	{
		Sequence sequence = NewSequence();
		sequence.Append(middle_Rect.DOSizeDelta(new Vector2(LENTH, 433f), 0.25f).SetEase(Ease.OutBack)).AppendCallback(() =>
		{
			MiddleLightAnimation();
			PopulateItem(index: 0, max: this.itemInfoArray.Length, duration: 0.25f);
		});
		this.CheckSequence(targetSequence: sequence);
	}

	/// <summary>
	/// Middles the light animation.
	/// </summary>
	private void MiddleLightAnimation()
	{
		Utility.SetAlpha(tran: this.topLight_Rect.transform, alpha: 1f);
		Utility.SetAlpha(tran: this.botLight_Rect.transform, alpha: 1f);
		m_LightSequence = DOTween.Sequence();
		m_LightSequence.Append(this.topLight_Rect.DOAnchorPosX((LENTH), 1))
			.Join(this.botLight_Rect.DOAnchorPosX(-LENTH, 1))
			.Append(topLight_Rect.DOAnchorPosX(0, 0))
			.Join(botLight_Rect.DOAnchorPosX(LENTH, 0))
			.AppendCallback(() =>
		{
			Utility.SetAlpha(tran: this.topLight_Rect.transform);
			Utility.SetAlpha(tran: this.botLight_Rect.transform);
		})
			.AppendInterval(interval: 3f).AppendCallback(() =>
		{
			MiddleLightAnimation();
		});
	}

	/// <summary>
	/// Bottoms the animation.
	/// </summary>
	private void BottomAnimation()
	{
		this.confirm_Obj.SetActive(true);
		float alpha = 0f;
		Sequence sequence = DOTween.Sequence();
		sequence.Append(this.confirm_Obj.transform.DOScale(new Vector3(1f, 1f, 1f), 0.25f).SetEase(Ease.OutBack))
			.Join(DOTween.To(getter: () => alpha, setter: (float x) => alpha = x, 1f, 0.25f).OnUpdate(action: () => { Utility.SetAlpha(tran: this.description_Text.transform, alpha: alpha); })).AppendCallback(() =>
		{
			// can click confirm button to obtain when confirm_Obj pops up
			m_CanConfirm = true;
		});
	}

	/// <summary>
	/// Raises the click event.
	/// </summary>
	/// <param name="obj">Object.</param>
	private void OnClick(GameObject obj)
	{
		// if click skip button
		if (obj == this.skip_Obj)
		{
			if (m_CanSkip)
			{
				m_IsSkip = true;
				m_CanSkip = false;
				Skip();
			}
			else if (m_CanConfirm || MonoBehaviourSingleton<EventManager>.Instance.IsPlaying)
			{
				m_CanConfirm = false;
				MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Confirm);
				MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(type: ENUM.PopPanelType.CommonObtain);
				if (actionAfterClickOK != null)
					actionAfterClickOK();
				// check lv up
				if (MonoBehaviourSingleton<GameManager>.Instance.playerExpLvData.needShowLvUpAnimation)
				{
					MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(type: ENUM.PopPanelType.PlayerLevelUp, data: new object[] { MonoBehaviourSingleton<GameManager>.Instance.playerExpLvData.oldLv, MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level });
					MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(type: ENUM.PopPanelType.PlayerLevelUp);
				}
			}
		}
		// if click confirm button
		else if (obj == this.confirm_Obj)
		{
			if (m_CanConfirm || MonoBehaviourSingleton<EventManager>.Instance.IsPlaying)
			{
				m_CanConfirm = false;

				MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Confirm);
				if (actionAfterClickOK != null)
					actionAfterClickOK();
				MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(type: ENUM.PopPanelType.CommonObtain);
				// check lv up
				if (MonoBehaviourSingleton<GameManager>.Instance.playerExpLvData.needShowLvUpAnimation)
				{
					MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(type: ENUM.PopPanelType.PlayerLevelUp, data: new object[] { MonoBehaviourSingleton<GameManager>.Instance.playerExpLvData.oldLv, MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level });
					MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(type: ENUM.PopPanelType.PlayerLevelUp);
				}
			}
		}
	}

	/// <summary>
	/// Checks the refresh local player item data.
	/// </summary>
	private void CheckRefreshLocalPlayerItemData()
	{
		if (refreshLocalPlayerItemData)
		{
			for (int j = 0; j < itemInfoArray.Length; j++)
			{
				if (itemInfoArray[j].type == ENUM.ItemOneSlotType.Item)
				{
					DataManager.Instance.AddPlayerItem(itemInfoArray[j].id, itemInfoArray[j].count);
				}
			}
		}
	}
}
