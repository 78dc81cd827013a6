/*
 * Shows a popup that asks the player to confirm spending quartz on the guild war embrave action
 * for one city, and sends the request if they agree. SetInfo must run before In, because In looks
 * up the city's castle master data by the stored cityID. That row's offence value is both the
 * quartz cost checked on confirm and the multiplier for the reward shown. On success, OnEmbrave
 * refreshes the guild war main panel, closes this popup and opens the success popup with the
 * reward count.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using ElneRo;

public class Popup_ImproveConfirm : GamePanel {

	public Text title_Text;
	public Text message_Text;
	public Text before_Text;
	public Text beforeDes_Text;
	public Text after_Text;
	public Text afterDes_Text;
	public GameObject cancel_Btn;
	public Text cancel_Text;
	public GameObject confirm_Btn;
	public Text confirm_Text;

	int totalBuildingLv;
	string cityID;
	string buildingID;
	string buildingNameKey;
	public Text message2_text;
	public Text message3_text;
	public int getrewardcount=0;

	void Start () {
		cancel_Text.text = Localization.GetString("016000006");
		confirm_Text.text = Localization.GetString("016000005");
		EventListener.Get(cancel_Btn).onClick = OnClickFunction;
		EventListener.Get(confirm_Btn).onClick = OnClickFunction;
	}

	override public void SetInfo(params object[] _data) {
		cityID = Utility.LoadString(_data[0], string.Empty);
	}

	override public void In() {
		title_Text.text = Localization.GetString("024000211");
		message2_text.text = Localization.GetString("024000430");
		// Reward count is the city's offence times the setting guild_war_reward_plus. For example,
		// offence 3 with a setting of 10 gives 30, shown as "X30". The value is kept in the field
		// so OnEmbrave can pass it on.
		getrewardcount = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Guild_Castle_Data>>(ENUM.MasterData.guild_castle_data)[cityID].offence*MasterDataManager.Instance.GetMaster_Data<MasterClass.Game_Settings_Table_Data>(ENUM.MasterData.game_settings_table_data).guild_war_reward_plus;
		message3_text.text = "X"+getrewardcount;
		message_Text.text = Localization.GetString("024000213", MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Guild_Castle_Data>>(ENUM.MasterData.guild_castle_data)[cityID].offence);
		// The before and after values are the current embrave_count and that count plus one. For
		// example, a count of 4 shows "+4％" and "+5％".
		before_Text.text = "+" + GameAPI.Instance.GetSystem_Corps_War_Atk_City_Info().embrave_count+"％";
		after_Text.text = "+" + (GameAPI.Instance.GetSystem_Corps_War_Atk_City_Info().embrave_count+1)+"％";
		beforeDes_Text.text = Localization.GetString("024000196");
		afterDes_Text.text = Localization.GetString("024000196");
		base.In();
	}

	void OnClickFunction(GameObject btn) {
		string se = (btn == cancel_Btn) ? CONST.SE_Close : CONST.SE_Common;
		AudioManager.Instance.PlayEffect(se);
		if(btn == confirm_Btn) {
			// The offence value doubles as the quartz cost. With less total quartz than that, the
			// player gets a message leading to buying quartz, and no request is sent.
			if(DataManager.Instance.GetPlayerTotalQuartz() < MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Guild_Castle_Data>>(ENUM.MasterData.guild_castle_data)[cityID].offence){
				PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"),Localization.GetString("810000002"),MessageType.GotoBuyQuartz);
			} else {
				GameAPI.Instance.System_Corps_War_Attack_Embrave(OnEmbrave);
			}
		} else if(btn == cancel_Btn) {
			PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.ImproveConfirm);
		}
	}

	void OnEmbrave(bool isSuccess, int errorCode, object mobj) {
		// A failed request does nothing here, so the popup stays open. On success the reward count
		// is handed to the success popup before it is shown, because that popup's SetInfo reads it
		// as its first argument.
		if (isSuccess) {
			PanelManager.Instance.GetPanelScript<GuildWar_Main>(ENUM.GamePanelType.GuildWar,ENUM.PanelType.Main).RefreshCityInfo();
			PanelManager.Instance.GetPanelScript<GuildWar_Main>(ENUM.GamePanelType.GuildWar,ENUM.PanelType.Main).SetBotInfo();
			PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.ImproveConfirm);
			PanelManager.Instance.SetPopPanelInfo (ENUM.PopPanelType.ImproveSuccess,getrewardcount);
			PanelManager.Instance.ShowPopPanel (ENUM.PopPanelType.ImproveSuccess);
		}
	}
}
