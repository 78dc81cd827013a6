/*
 * A unit slot that styles itself from the select type it is given. SetInfo stores the id and click
 * action, fills in name, power and icon, then picks the button look. Leader compares against the
 * player's leader. Explore and every other type ask the Popup_SelectUnit panel about exploring and
 * party membership; types other than Leader and Explore also check for a challenge bonus. Reset
 * returns the bonus, button and use-icon visuals to their defaults so a slot can be reused.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using System;
using DG.Tweening;

public class Unit_OneSlot : MonoBehaviour, IReset {

	public GameObject leaderIcon_obj;
	public GameObject select_btn;
	public CharacterFrame UnitIcon_image;
	public Image use_image;
	public Image bounsEffect_image;
	public Text name_text;
	public Text power_text;
	public Text bonus_text;
	private ENUM.SelectType selectMode;
	private  Action<string> buttonAction;
	private  string unitId;

	private Sequence useSequence;
	/// <summary>
	/// Indexed 0 for leader or party member, 1 for unselected, 3 for exploring.
	/// </summary>
	private string[] outLine_colors = { "1F4C74FF", "6D2319FF","134610FF","000000FF" };

	public void Reset() {
		bounsEffect_image.gameObject.SetActive(false);
		bonus_text.gameObject.SetActive(false);
		ElneRo.Utility.GetComponent<Text>(select_btn, "Btn_Text").color = Color.white;
		ElneRo.Utility.GetComponent<Image>(select_btn, "Bg_Image").color = Color.white;
		ElneRo.Utility.GetComponent<Image>(select_btn, "Bg_Image").material = null;
		use_image.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
		use_image.color = new Color(1f, 1f, 1f, 0f);
	}
	
	private void Start() {
		// Uses += so handlers already on the listener stay attached.
		EventListenerScroll.Get(select_btn).onClick += this.OnClickFunction;
		bonus_text.text = Localization.GetString("015000129");
	}

	/// <summary>
	/// A null action keeps the previously stored buttonAction.
	/// </summary>
	public void SetInfo(string unit_id, int partyIndex ,ENUM.SelectType _type, Action<string> action = null) {
		unitId = unit_id;
		selectMode = _type;

		if (action != null) {
			buttonAction = action;
		}
		
		SetUnitInfo();
		if (_type == ENUM.SelectType.Leader) {
			SetLeader(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_User_Info().userinfo_data.leader_unit);
		}
		else if (_type == ENUM.SelectType.Explore) {
			SetExploreUnit(unitId);
		}
		else {
			SetEffect();
			SetPartyUnit();
		}
	}
	
	void SetUnitInfo() {
		name_text.text = Localization.GetString(MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData(unitId).name.ToString());
		GetUnitPower();
		UnitIcon_image.SetInfo(unitId);
	}

	void SetEffect() {
		// The bonus is shown only for SPParty selection, when the SPStage main panel reports a
		// Challenge stage and its CheckHaveBonus is true for this unit.
		if (selectMode == ENUM.SelectType.SPParty &&
			MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SPStage_Main>(ENUM.GamePanelType.SPStage, ENUM.PanelType.Main).GetStageType() ==
			ENUM.StageType.Challenge) {
			var result = MonoBehaviourSingleton<PanelManager>.Instance
				.GetPanelScript<SPStage_Main>(ENUM.GamePanelType.SPStage, ENUM.PanelType.Main).CheckHaveBonus(unitId);
			if (result) {
				ShowBounsEffect();
			}
		}
	}
	/// <summary>
	/// Sets the use icon instantly to the end state of UseAnimation (scale 0.75, opaque) or its
	/// start state (scale 1.5, transparent), with no tween.
	/// </summary>
	void SetUse(bool isUse) {
		use_image.transform.localScale = isUse ? new Vector3(0.75f, 0.75f, 1f) : new Vector3(1.5f, 1.5f, 1f);
		use_image.color = isUse ? new Color(1f, 1f, 1f, 1f) : new Color(1f, 1f, 1f, 0f);
	}

	/// <summary>
	/// unit_id "0" means the slot was cleared: the running sequence is completed and the icon
	/// hidden. Any other id replays the appear tween, from scale 1.5 and alpha 0 to 0.75 and alpha
	/// 1 over 0.5 seconds.
	/// </summary>
	public void UseAnimation(string unit_id) {
		if (unit_id == "0") {
			useSequence.Complete();
			use_image.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
			use_image.color = new Color(1f, 1f, 1f, 0f);
		}
		else {
			useSequence     = DOTween.Sequence();
			useSequence.PrependCallback(() => {
				                use_image.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
				                use_image.color = new Color(1f, 1f, 1f, 0f);
			                })
			           .Append(use_image.GetComponent<RectTransform>().DOScale(new Vector3(0.75f, 0.75f, 1f), 0.5f).SetEase(Ease.InExpo))
			           .Join(use_image.DOColor(new Color(1f, 1f, 1f, 1f), 0.5f).SetEase(Ease.InExpo));
		}
	}
	
	
	
	void ShowBounsEffect() {
		bounsEffect_image.gameObject.SetActive(true);
		bonus_text.gameObject.SetActive(true);
		// SetLoops(-1, Yoyo) repeats forever, pulsing the bonus image between its current colour
		// and half alpha every 0.5 seconds.
		var Seq = DOTween.Sequence();
		Seq.Append(bounsEffect_image.DOColor(new Color(1f, 1f, 1f, 0.5f), 0.5f)).SetLoops(-1, LoopType.Yoyo);
	}

	private void GetUnitPower() {
		power_text.text = Localization.GetString("010000062") +
						  MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[unitId].power;
	}

	public void SetLeader(string leader_id) {
		if (leader_id == unitId) {
			SetButtonUI(CONST.COMMON_BUTTON_BLUE_TYPE_TWO, Localization.GetString("026000051"), outLine_colors[0]);
		}
		else {
			SetButtonUI(CONST.COMMON_BUTTON_RED_TYPE_TWO, Localization.GetString("026000052"), outLine_colors[1]);
		}
		leaderIcon_obj.SetActive(leader_id == unitId);
	}
	
	public void SetExploreUnit(string unit_id) {
		// Exploring is checked first: such a unit gets the grey material and no SetUse call.
		// Otherwise, any CheckParty result other than -1 counts as being in the party.
		var explore = MonoBehaviourSingleton<PanelManager>.Instance.GetPopPanelScript<Popup_SelectUnit>(ENUM.PopPanelType.SelectUnit).CheckIsExploring(int.Parse(unit_id));
		if (explore) {
			SetButtonUI(CONST.COMMON_BUTTON_BLUE_TYPE_TWO, Localization.GetString("034000018"), outLine_colors[3],"b4fc07",Resources.Load("Materials/Gray") as Material);
		}
		else if (MonoBehaviourSingleton<PanelManager>.Instance.GetPopPanelScript<Popup_SelectUnit>(ENUM.PopPanelType.SelectUnit).CheckParty(int.Parse(unit_id)) != -1) {
			SetButtonUI(CONST.COMMON_BUTTON_BLUE_TYPE_TWO, Localization.GetString("026000045"), outLine_colors[0]);
			SetUse(true);
		}
		else {
			SetButtonUI(CONST.COMMON_BUTTON_RED_TYPE_TWO, Localization.GetString("026000046"), outLine_colors[1]);
			SetUse(false);
		}
	}
	public void SetPartyUnit() { 
		if (MonoBehaviourSingleton<PanelManager>.Instance.GetPopPanelScript<Popup_SelectUnit>(ENUM.PopPanelType.SelectUnit).CheckParty(int.Parse(unitId)) != -1) {
			SetButtonUI(CONST.COMMON_BUTTON_BLUE_TYPE_TWO, Localization.GetString("026000045"), outLine_colors[0]);
			SetUse(true);
		}
		else {
			SetButtonUI(CONST.COMMON_BUTTON_RED_TYPE_TWO, Localization.GetString("026000046"), outLine_colors[1]);
			SetUse(false);
		}
	}


	/// <summary>
	/// Looks up the Bg_Image and Btn_Text children under select_btn on every call. Colours go
	/// through Utility.HexToColor, and a null btnMat clears any material set earlier.
	/// </summary>
	private void SetButtonUI(string btnBg, string btnText, string outLineColor, string textColor = "FFFFFFFF", Material btnMat = null) {
		ElneRo.Utility.GetComponent<Image>(select_btn, "Bg_Image").material = btnMat;
		ElneRo.Utility.GetComponent<Image>(select_btn, "Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(btnBg);
		ElneRo.Utility.GetComponent<Text>(select_btn, "Btn_Text").text = btnText;
		ElneRo.Utility.GetComponent<Text>(select_btn, "Btn_Text").color = Utility.HexToColor(textColor);
		ElneRo.Utility.GetGameObject(select_btn, "Btn_Text").GetComponent<BetterOutline>().effectColor = Utility.HexToColor(outLineColor);
	}

	/// <summary>
	/// Plays the common sound even when no action is stored.
	/// </summary>
	public void OnClickFunction(GameObject btn) {
		MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
		buttonAction?.Invoke(unitId);
	}
}
