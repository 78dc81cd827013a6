/*
 * Shows a confirmation popup for buying skill points with diamonds. In fills the texts with the
 * current price and the VIP tier's purchase limit, and the buy button checks the limit and the
 * diamond balance before calling GameAPI. A successful reply sets skill points to maxSkillPoint,
 * counts the purchase locally and refreshes the skill-up view.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class Popup_BuySkillPoint : GamePanel {

    Forging_Main main;

    public Text title_Text;
	public Text message_Text;
	public Text tip_Text;

	public GameObject close_btn;
	public GameObject buy_btn;

	/// <summary>
	/// A purchase sets skill_point to this value; it does not add to it.
	/// </summary>
	private int maxSkillPoint = 20;
	/// <summary>
	/// Base price, which GetDiamondCost multiplies by the purchases already made plus one.
	/// </summary>
	private int diamond_cost = 50;

	// Use this for initialization
	void Start () {
		EventListener.Get (close_btn).onClick += OnClickFunction;
		EventListener.Get (buy_btn).onClick += OnClickFunction;
	}

	public override void In(){
        // Forging_Main is looked up when the popup is first opened, then reused.
        if (main == null) {
            main = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Forging_Main>(ENUM.GamePanelType.Forging, ENUM.PanelType.Main);
        }
        title_Text.text = Localization.GetString("016000012");
		message_Text.text = Localization.GetString("015000023", new object[] { GetDiamondCost() });
		tip_Text.text = Localization.GetString ("015000039", new object[] { MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Vip_Status().vip_status.buy_sp_count, main.master_VipData [MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me ().user_data.vip_level.ToString()].sp_buy_count });
		Utility.GetComponent<Text> (buy_btn, "Text").text = Localization.GetString("016000007");
		Utility.GetComponent<Text> (close_btn, "Text").text = Localization.GetString("016000006");
		base.In ();
	}

	/// <summary>
	/// The price grows linearly: with 2 purchases already made it is 50 * 3 = 150.
	/// </summary>
	private int GetDiamondCost(){
		return diamond_cost * (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Vip_Status().vip_status.buy_sp_count + 1);
	}

	private void OnClickFunction(GameObject btn) {
		string audioKey = btn == close_btn ? CONST.SE_Close : CONST.SE_Common;
		MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(audioKey);
		if (btn == buy_btn) {
			// The limit check runs before the balance check, so a player at the limit sees that
			// message even without enough diamonds.
			if (main.master_VipData [MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me ().user_data.vip_level.ToString()].sp_buy_count <= MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Vip_Status().vip_status.buy_sp_count) {
				MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage (Localization.GetString("015000057"), 1f);
			} else if (MonoBehaviourSingleton<DataManager>.Instance.GetPlayerTotalQuartz () < GetDiamondCost ()) {
				MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage (Localization.GetString ("1007"), 1f);
			} else {
				MonoBehaviourSingleton<GameAPI>.Instance.Player_Buy_Skill_Point (OnPlayerBuySkillPoint, true, null);
			}
		} else {
			MonoBehaviourSingleton<GamePanelManager>.Instance.ClosePopup (ENUM.PopPanelType.BuySkillPoint);
		}
	}

	void OnPlayerBuySkillPoint(bool isSuccess, int errorCode , System.Object userData) {

		if (isSuccess) {
			MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me ().user_data.skill_point = maxSkillPoint;
			// Raising the local count makes the next price and limit check include this purchase
			// without fetching again.
			MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Vip_Status ().vip_status.buy_sp_count ++;
			main.charSkillUp.SetInfo ();
			MonoBehaviourSingleton<GamePanelManager>.Instance.ClosePopup (ENUM.PopPanelType.BuySkillPoint);
		}
	}
}
