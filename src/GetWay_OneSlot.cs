/*
 * Drives one slot in a list of routes to other game screens. A caller passes an id, a type and a
 * key to SetGetWayInfo, which decides whether the route is locked and fills in the icon, title,
 * value text, colors and lock tip. The type picks which helper resolves the display name and
 * unlock level from the id, using master data, the gacha list or the player's level. The lock
 * state is kept in isLock and read again on click, where GotoOtherPage turns the same type and id
 * into a panel target and an optional setup action before the panel is shown or a scene load is
 * queued.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ElneRo;

/// <summary>
/// Implements IReset so the slot can be cleared before SetGetWayInfo fills it again.
/// </summary>
public class GetWay_OneSlot : MonoBehaviour, IReset
{
	public GameObject title_obj;
	public GameObject go_btn;
	public Image icon_image;
	public Image background_image;
	public Text lockTip_text;

	/// <summary>
	/// Set during RefreshOneSlotUI and read by OnClickFunction; a locked slot ignores clicks.
	/// </summary>
	private bool isLock;

	private ENUM.GetWayType getWayType;
	private int getWayKey;
	/// <summary>
	/// For shop, challenge and event routes this is a numeric string that int.Parse turns into an
	/// enum value, and any other text throws there; for gacha it is a series id and for stage it is
	/// a stage key.
	/// </summary>
	private string getWayId;

	/// <summary>
	/// Filled by GotoOtherPage on each click; a pop panel type other than None takes priority over
	/// target_panel_type, and action runs before the target is shown.
	/// </summary>
	private ENUM.PopPanelType target_poppanel_type = ENUM.PopPanelType.None;
	private ENUM.GamePanelType target_panel_type;
	private UnityEngine.Events.UnityAction action;

	void Start ()
	{
		// Clicks are routed to OnClickFunction, which checks both the sender and the lock.
		EventListener.Get(go_btn).onClick = OnClickFunction;
	}

	/// <summary>
	/// The stage branch of RefreshOneSlotUI only ever sets isLock to true, so a slot that was
	/// locked stays locked unless this runs before it is filled again.
	/// </summary>
	public void Reset ()
	{
		icon_image.sprite = null;
		isLock = false;
		lockTip_text.gameObject.SetActive(isLock);
	}

	/// <summary>
	/// The stored fields are read both while redrawing and on later clicks; key is only used for
	/// stage routes, where it selects the stage group and the title.
	/// </summary>
	public void SetGetWayInfo(string id, ENUM.GetWayType _type, int key)
	{
		getWayId = id;
		getWayType = _type;
		getWayKey = key;
		RefreshOneSlotUI();
	}

	private string GetShopName ()
	{
		switch ((ENUM.SHOP_STORE_TYPE)int.Parse(getWayId)) {
			case ENUM.SHOP_STORE_TYPE.Normal:
				return Localization.GetString("016000078");
			case ENUM.SHOP_STORE_TYPE.HonorGold:
				return Localization.GetString("016000079");
			case ENUM.SHOP_STORE_TYPE.HonorSilver:
				return Localization.GetString("016000080");
			case ENUM.SHOP_STORE_TYPE.Guild:
				return Localization.GetString("001000041");
			case ENUM.SHOP_STORE_TYPE.Equip:
				return Localization.GetString("016000081");
			default:
				return string.Empty;
		}
	}

	/// <summary>
	/// Returns the level at which the shop opens, and RefreshOneSlotUI compares it with the current
	/// level. Cases that return level + 1 always lock: at level 10 the result is 11, and 10 &gt;=
	/// 11 is false.
	/// </summary>
	private int GetShopUnLockLv ()
	{
		switch ((ENUM.SHOP_STORE_TYPE)int.Parse(getWayId)) {
			case ENUM.SHOP_STORE_TYPE.Normal:
				// Master-data entries are looked up by fixed string keys, and a key missing from
				// the dictionary makes the indexer throw.
				return MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.UI_Activate_Data>>(ENUM.MasterData.ui_activate_data)["30"].act_lv;
			case ENUM.SHOP_STORE_TYPE.HonorGold:
				return MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.UI_Activate_Data>>(ENUM.MasterData.ui_activate_data)["31"].act_lv;
			case ENUM.SHOP_STORE_TYPE.HonorSilver:
				return MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.UI_Activate_Data>>(ENUM.MasterData.ui_activate_data)["32"].act_lv;
			case ENUM.SHOP_STORE_TYPE.Guild:
				return MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level + 1;
			case ENUM.SHOP_STORE_TYPE.Equip:
				return MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.UI_Activate_Data>>(ENUM.MasterData.ui_activate_data)["31"].act_lv;
			case ENUM.SHOP_STORE_TYPE.Travel:
				return MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level + 1;
			default:
				return MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level + 1;
		}
	}

	/// <summary>
	/// Returns the localized title of the first gacha whose series id equals getWayId. An empty
	/// result means nothing matched, and RefreshOneSlotUI treats that as locked.
	/// </summary>
	private string GetGachaName ()
	{
		var gacha_list = MonoBehaviourSingleton<GameAPI>.Instance.GetGacha_List().gacha_list;

		for (int i = 0; i < gacha_list.Length; i++) {
			if (getWayId == gacha_list[i].gacha_series_id) {
				return Localization.GetString(gacha_list[i].title);
			}
		}
		return string.Empty;
	}

	private string GetChallengeName ()
	{
		switch ((ENUM.GetWayChallengeType)int.Parse(getWayId)) {
		case ENUM.GetWayChallengeType.Arena:
			return Localization.GetString("025000001");
		case ENUM.GetWayChallengeType.Tower:
			return "天重塔";
		case ENUM.GetWayChallengeType.Explore:
			return Localization.GetString("034000011");
		case ENUM.GetWayChallengeType.Cave:
			return Localization.GetString("031000027");
		default:
			return string.Empty;
		}
	}

	/// <summary>
	/// Follows the same scheme as GetShopUnLockLv: arena, explore and cave read master-data levels,
	/// while tower and unknown ids return player level + 1, which always locks.
	/// </summary>
	private int GetChallengeUnLockLv ()
	{
		switch ((ENUM.GetWayChallengeType)int.Parse(getWayId)) {
		case ENUM.GetWayChallengeType.Arena:
			return MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.UI_Activate_Data>>(ENUM.MasterData.ui_activate_data)["29"].act_lv;
		case ENUM.GetWayChallengeType.Tower:
			return MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level + 1;
		case ENUM.GetWayChallengeType.Explore:
			return MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.UI_Activate_Data>>(ENUM.MasterData.ui_activate_data)["24"].act_lv;
		case ENUM.GetWayChallengeType.Cave:
			return MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.UI_Activate_Data>>(ENUM.MasterData.ui_activate_data)["25"].act_lv;
		default:
			return MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level + 1;
		}
	}

	/// <summary>
	/// Reads the stage keyed by getWayId twice and joins its sub title and name with a space; an
	/// unknown id throws from the indexer.
	/// </summary>
	private string GetStageName ()
	{
		string stageName = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Stage_Data>>(ENUM.MasterData.stage_data)[getWayId].name;
		string stageSubTitle = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Stage_Data>>(ENUM.MasterData.stage_data)[getWayId].sub_title;

		return Localization.GetString(stageSubTitle) + " " + Localization.GetString(stageName);
	}

	/// <summary>
	/// Has no default case, so unmatched ids fall through to the empty string.
	/// </summary>
	private string GetEventName ()
	{
		switch ((ENUM.GetWayEventType)int.Parse(getWayId)) {
		case ENUM.GetWayEventType.Vip:
			return Localization.GetString("016000083");
		case ENUM.GetWayEventType.FirstPurchase:
			return Localization.GetString("016000084");
		case ENUM.GetWayEventType.Event:
			return Localization.GetString("016000085");
		}
		return string.Empty;
	}

	/// <summary>
	/// Clears action and the pop panel target, then picks a destination from the type and id. A
	/// stage route opens a pop-up with the stage id. The other types choose a panel, and some also
	/// get an action that passes the shop type, gacha id or sub view to PanelManager first.
	/// </summary>
	private void GotoOtherPage ()
	{
		action = null;
		target_poppanel_type = ENUM.PopPanelType.None;
		if (getWayType == ENUM.GetWayType.Stage) {
			action = () => {
				MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.EnterStageConfirm, getWayId);
			};
			target_poppanel_type = ENUM.PopPanelType.EnterStageConfirm;
		} else if (getWayType == ENUM.GetWayType.Shop) {
			action = () => {
				MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.Shop, ENUM.PanelType.Main, (ENUM.SHOP_STORE_TYPE)Utility.LoadInt(getWayId));
			};
			target_panel_type = ENUM.GamePanelType.Shop;
		} else if (getWayType == ENUM.GetWayType.Gacha) {
			action = () => {
				MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.GachaInfo, ENUM.PanelType.Main, getWayId);
			};
			target_panel_type = ENUM.GamePanelType.GachaInfo;
		} else if (getWayType == ENUM.GetWayType.Challenge) {
			// Compares against the local ChallengeSubType, so its numbers have to agree with
			// ENUM.GetWayChallengeType used by the name helpers for the name and destination to
			// match.
			var type = (ChallengeSubType)Utility.LoadInt(getWayId);
			if (type == ChallengeSubType.Arena) {
				target_panel_type = ENUM.GamePanelType.Arena;
			} else if (type == ChallengeSubType.Tower) {
			} else if (type == ChallengeSubType.Explore) {
				action = () => {
					MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.SPStage, ENUM.PanelType.Bottom, ENUM.SelectType.Explore);
				};
				target_panel_type = ENUM.GamePanelType.FieldExploration;
			} else if (type == ChallengeSubType.Cave) {
				target_panel_type = ENUM.GamePanelType.Cave;
			}
		} else if (getWayType == ENUM.GetWayType.Event) {
			var type = (EventSubType)Utility.LoadInt(getWayId);
			if (type == EventSubType.Vip) {
				action = () => {
					MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.IAP, ENUM.PanelType.Main, IAP_Main.Type.Vip);
				};
				target_panel_type = ENUM.GamePanelType.IAP;
			} else if (type == EventSubType.FirstPurchase) {
				target_panel_type = ENUM.GamePanelType.FirstPurchase;
			} else if (type == EventSubType.Event) {
				target_panel_type = ENUM.GamePanelType.Event;
			}
		}
	}

	/// <summary>
	/// When locked, the icon, background and title are drawn gray and the lock tip is shown.
	/// Otherwise they are white and the title takes the given hex color.
	/// </summary>
	private void SetUI (string icon, string title, string value, string color, bool _isLock)
	{
		isLock = _isLock;
		lockTip_text.gameObject.SetActive(isLock);
		icon_image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(icon);
		icon_image.color = isLock == true ? Color.gray : Color.white;
		background_image.color = isLock == true ? Color.gray : Color.white;
		MonoBehaviourSingleton<ObjValueManager>.Instance.SetText(title_obj, title, value);
		Utility.GetComponent<Text>(title_obj, "Title_Text").color = isLock == true ? Color.gray : Utility.HexToColor(color);
	}

	private void RefreshOneSlotUI ()
	{

		// Read once here for the shop and challenge level checks below.
		var playerLevel = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level;
		lockTip_text.text = Localization.GetString("016000077");

		// A stage counts as unlocked only when the player's stage data has the group for getWayKey
		// and that group lists getWayId.
		if (getWayType == ENUM.GetWayType.Stage) {
			if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage().stage_data.ContainsKey(getWayKey.ToString())) {
				if (!MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage().stage_data[getWayKey.ToString()].stage.ContainsKey(getWayId)) {
					isLock = true;
				}
			} else {
				isLock = true;
			}
			// Keys 1, 2 and 3 choose the title. Any other key leaves the icon and texts as they
			// were, though the lock colors below still apply.
			switch (getWayKey) {
			case 1:
				SetUI("gamelobby_icon_story", Localization.GetString("010000047"), GetStageName(), "99e05e", isLock);
				break;
			case 2:
				SetUI("gamelobby_icon_story", Localization.GetString("010000048"), GetStageName(), "99e05e", isLock);
				break;
			case 3:
				SetUI("gamelobby_icon_story", "修羅", GetStageName(), "99e05e", isLock);
				break;
			}
		} else if (getWayType == ENUM.GetWayType.Shop) { // 商店
			// Passes the shop's unlock level into the tip text.
			lockTip_text.text = Localization.GetString("016000141", GetShopUnLockLv());
			SetUI("lobby_icon_shop01", Localization.GetString("026000033"), GetShopName(), "eef068", playerLevel >= GetShopUnLockLv() ? false : true);
		} else if (getWayType == ENUM.GetWayType.Gacha) { // 徵才
			string gachaName = GetGachaName();
			lockTip_text.text = Localization.GetString("016000138");
			// A gacha series with no match in the list is locked.
			SetUI("gamelobby_icon_gacha01", Localization.GetString("009000023"), gachaName, "98f20b", gachaName == string.Empty ? true : false);
		} else if (getWayType == ENUM.GetWayType.Challenge) { // 挑戰
			lockTip_text.text = Localization.GetString("016000077");
			SetUI("gamelobby_icon_challenge", Localization.GetString("016000056"), GetChallengeName(), "fd23e6", playerLevel >= GetChallengeUnLockLv() ? false : true);
		} else if (getWayType == ENUM.GetWayType.Event) { // 活動
			// Event routes are never locked.
			SetUI("gamelobby_icon_activity", Localization.GetString("016000057"), GetEventName(), "ffb55d", false);
		}
		// Runs after every branch and uses whatever isLock holds at this point, hiding the value
		// text and graying the button when it is set.
		Utility.GetComponent<Text>(title_obj, "Value_Text").gameObject.SetActive(!isLock);
		Utility.GetComponent<Text>(go_btn, "Btn_Text").text = Localization.GetString("016000008");
		Utility.GetComponent<Text>(go_btn, "Btn_Text").color = isLock == true ? Color.gray : Utility.HexToColor("FDF48DFF");
		Utility.GetComponent<Image>(go_btn, "Btn_Image").color = isLock == true ? Color.gray : Color.white;
	}

	private void OnClickFunction (GameObject btn)
	{
		// Only this slot's own button acts, and only while unlocked.
		if (btn == go_btn && ! isLock) {
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
			GotoOtherPage();

			// In the Room scene nothing opens directly. For panel targets, the action and panel
			// are handed to GameManager and the Menu scene is loaded; pop-up targets such as
			// stages do nothing here.
			if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Room") { // 房間內
				if (target_poppanel_type == ENUM.PopPanelType.None) {
					MonoBehaviourSingleton<GameManager>.Instance.SetSceneAction(action, target_panel_type);
					MonoBehaviourSingleton<GameManager>.Instance.LoadScenes("Menu");
				}
			} else {
				// In other scenes, open pop-ups are closed first, and the setup action runs before
				// the chosen panel or pop-up is shown.
				MonoBehaviourSingleton<GamePanelManager>.Instance.CloseAllPopup();
				if (action != null)
					action();
				if (target_poppanel_type == ENUM.PopPanelType.None) {
					MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(target_panel_type);
				} else {
					MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(target_poppanel_type);
				}
			}
		}
	}

	/// <summary>
	/// GotoOtherPage compares these values with Utility.LoadInt(getWayId).
	/// </summary>
	enum ChallengeSubType // GetWayChallengeType
	{
		Arena = 1,
		Tower = 2,
		Explore = 3,
		Cave = 4
	}

	/// <summary>
	/// GotoOtherPage compares these values with Utility.LoadInt(getWayId) for event routes.
	/// </summary>
	enum EventSubType // GetWayEventType
	{
		Vip = 1,
		FirstPurchase = 2,
		Event = 3
	}
}
