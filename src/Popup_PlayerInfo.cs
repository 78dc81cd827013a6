/*
 * Shows a player's profile popup: nickname, leader unit, signature, a column of state rows and a
 * five-member party. SetInfo must run before In, because In requests data for the uid it stored
 * and branches on whether that uid is the logged-in player. For another player a second request
 * loads their team, so base.In runs only after every request needed has succeeded. On a failed
 * request the panel is never shown. Only the owner gets the edit buttons and an editable
 * signature, which is checked for length and legality before it is sent.
 */
using APIClass;
using ENUM;
using ElneRo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Popup_PlayerInfo : GamePanel
{
	/// <summary>
	/// State rows rebuilt by CreateState on every SetUI; cleared again in Out.
	/// </summary>
	private IOne_Slot stateOneSlot_class;
	private IOne_Slot partyOneSlot_class;

	public GameObject close_btn;
	public GameObject editName_btn;
	public GameObject editLeader_btn;
	public GameObject state_obj;
	public GameObject partyMember_obj;

	public Text title_text;
	public Text name_text;
	public InputField introduction_field;
	public CharacterFrame leaderIcon_image;


	private Player_User_Info.UserInfo_Data userInfoData;
	private string uid;
	private bool isSelf;
	/// <summary>
	/// The signature byte limit passed to CheckTextBytes is _byte * max_textCount, 3 × 30 = 90.
	/// </summary>
	private int max_textCount = 30;
	private int _byte = 3;

	private void Awake()
	{
		RegisterBtnEvent();
		SetLocalization();
		InitOneSlot();
	}
	private void RegisterBtnEvent()
	{
		EventListener.Get(close_btn).onClick = OnClick;
		EventListener.Get(editName_btn).onClick = OnClick;
		EventListener.Get(editLeader_btn).onClick = OnClick;
		// The ended-edit string is ignored; ValueCheck reads the field itself.
		introduction_field.onEndEdit.AddListener((_a) => { ValueCheck(introduction_field); });
	}
	private void SetLocalization()
	{
		editLeader_btn.GetComponent<Text>("Btn_Text").text = Localization.GetString("021000013");
	}
	private void InitOneSlot()
	{
		stateOneSlot_class = new IOne_Slot("PLAYERSTATE_ITEM_TAG", state_obj);
		partyOneSlot_class = new IOne_Slot("PLAYERINFO_PARTY_ITEM_TAG", partyMember_obj);
	}

	public override void In()
	{
		// uid is passed as user data and comes back as userData, which is reused for the team
		// request below.
		MonoBehaviourSingleton<GameAPI>.Instance.Player_User_Info(uid, (_is, _error, userData) =>
		{
			if (_is)
			{
				SetUI();
				if (!isSelf)
				{
					// Another player's team id comes from the just-loaded user info, so
					// used_team_id must parse as an int.
					MonoBehaviourSingleton<GameAPI>.Instance.Player_User_Teaminfo(userData.LoadString(), int.Parse(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_User_Info().userinfo_data.used_team_id), OnPlayer_User_Teaminfo, true, null);
				}
				else
				{
					// The owner's party is built without a separate team request.
					CreateParty();
					base.In();
				}
			}
		}, true, uid);
	}

	public override void Out(UnityAction action)
	{
		stateOneSlot_class.OnDestroy();
		partyOneSlot_class.OnDestroy();
		base.Out(action);
	}

	public override void SetInfo(params object[] _data)
	{
		// _data[0] holds the uid; isSelf decides which controls SetUI enables.
		uid = _data[0].LoadString();
		isSelf = MonoBehaviourSingleton<GameAPI>.Instance.GetLogin().uid == uid;
	}

	private void SetUI()
	{
		// Read only after the Player_User_Info request succeeded.
		userInfoData = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_User_Info().userinfo_data;

		string localizeStr = isSelf ? "021000001" : "021000014";
		title_text.text = Localization.GetString(localizeStr);
		name_text.text = MonoBehaviourSingleton<DataManager>.Instance.GetNickName(userInfoData.nickname);
		editName_btn.SetActive(isSelf);
		editLeader_btn.SetActive(isSelf);
		introduction_field.enabled = isSelf;
		// An empty signature is shown as the localized placeholder text.
		introduction_field.text = userInfoData.signature == string.Empty ? Localization.GetString("021000016") : userInfoData.signature;
		leaderIcon_image.SetInfo(userInfoData.leader_unit,userInfoData.leader_unit_lv, userInfoData.leader_unit_star_lv,userInfoData.leader_unit_quality_lv);
		CreateState();
	}

	public void UpdateNickName(string nickName)
	{
		name_text.text = nickName;
	}
	public void UpdateLeader(string unit_id)
	{
		leaderIcon_image.SetInfo(unit_id);
	}

	public void ValueCheck(InputField target)
	{
		// An emptied field is refilled with the placeholder, which is then validated and submitted
		// like typed text.
		if (target.text == string.Empty)
		{
			target.text = Localization.GetString("021000016");
		}

		if (!MonoBehaviourSingleton<GameManager>.Instance.CheckTextBytes(target.text, _byte * max_textCount))
		{
			MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("021000012"), MessageType.Confirm);
			return;
		}
		if (!MonoBehaviourSingleton<GameManager>.Instance.CheckTextLegal(target.text))
		{
			MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("024000036"), MessageType.Confirm);
			return;
		}

		// The text is passed as user data so OnPlayerSetSignature can write it back on success.
		MonoBehaviourSingleton<GameAPI>.Instance.Player_Set_Signature(target.text, OnPlayerSetSignature, false, target.text);
	}

	private void OnPlayer_User_Teaminfo(bool isSuccess, int errorCode, object userData)
	{
		if (isSuccess)
		{
			CreateParty();
			base.In();
		}
	}
	private void OnPlayerSetSignature(bool isSuccess, int errorCode, object user_data)
	{
		if (isSuccess)
		{
			introduction_field.text = user_data.LoadString();
		}
	}

	private void CreateState()
	{
		// Clearing first keeps repeated SetUI calls from stacking rows.
		stateOneSlot_class.OnDestroy();
		for (int i = 0; i < 5; i++)
		{
			// Row 1 is shown only on one's own profile: with i = 1 and isSelf false the row is
			// created but hidden. Every other row is shown.
			bool isCreateSlot = (i != 1) || (i == 1 && isSelf);
			stateOneSlot_class.OnCreate(false, () =>
			{
				stateOneSlot_class.GetOneSlotComponent<PlayerState_OneSlot>(i).SetPlayerStateInfo(i);
			});
			// Depends on OnCreate having appended entry i to m_oneSlot_list.
			stateOneSlot_class.m_oneSlot_list[i].SetActive(isCreateSlot);
		}
	}
	private void CreateParty()
	{
		for (int i = 0; i < 5; i++)
		{
			// A new Temp_PartyUnit each pass gives every callback its own unit.
			Temp_PartyUnit tmp_unit = new Temp_PartyUnit(isSelf, i);
			partyOneSlot_class.OnCreate(true, () =>
			{
				// An empty id takes the one-argument SetInfo, without level, star or quality
				// values.
				if (tmp_unit.id == string.Empty)
				{
					partyOneSlot_class.GetOneSlotComponent<CharacterFrame>(i).SetInfo(tmp_unit.id);
				}
				else
				{
					partyOneSlot_class.GetOneSlotComponent<CharacterFrame>(i).SetInfo(tmp_unit.id, tmp_unit.lv, tmp_unit.star_lv, tmp_unit.quality_lv);
				}
			});
		}
	}

	private void OnClick(GameObject btn)
	{
		// The close button plays the close sound; the edit buttons play the common one.
		string se_name = (btn == close_btn) ? CONST.SE_Close : CONST.SE_Common;
		MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(se_name);
		if (btn == close_btn)
		{
			MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(popPanelType);
		}
		else if (btn == editName_btn)
		{
			// ChangeName is configured before it is shown, with the Player type and false.
			MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.ChangeName, new object[2] { ChangeNameType.Player, false });
			MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.ChangeName);
		}
		else if (btn == editLeader_btn)
		{
			MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.SelectUnit, new object[1] { SelectType.Leader });
			MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.SelectUnit);
		}
	}
}
