/*
 * Shows the result after a successful embrave. Fixed labels are set once in Start, the reward
 * count arrives through SetInfo, and In shows it together with the current embrave_count from the
 * attack city info.
 */
using UnityEngine;
using UnityEngine.UI;

using ElneRo;

public class Popup_ImproveSuccess : GamePanel {
	public Text title_Text;
	public Text message1_Text;
	public Text message2_Text;
	public Text message3_Text;
	public GameObject confirm_Btn;
	public Text confirm_Text;
	public string buildingNameKey;
	public string buildingKey;
	int getcount = 0;
	public Text getrewardmessage_text;
	public Text getcount_text;

	void Start () {
		confirm_Text.text = Localization.GetString("016000005");
		title_Text.text = Localization.GetString("024000211");
		message1_Text.text = Localization.GetString("024000224");
		message3_Text.text = Localization.GetString("024000212");
		EventListener.Get(confirm_Btn).onClick = OnClickFunction;
		getrewardmessage_text.text = Localization.GetString("016000019");
	}

	override public void SetInfo(params object[] _data) {
		// This is the count passed by the confirm popup, with 0 given to LoadInt as the default.
		getcount = Utility.LoadInt(_data[0], 0);
	}

	override public void In() {
		message2_Text.text = GameAPI.Instance.GetSystem_Corps_War_Atk_City_Info().embrave_count+"%";
		getcount_text.text = "X"+getcount.ToString();
		base.In();
	}

	void OnClickFunction(GameObject btn) {
		if(btn == confirm_Btn) {
			AudioManager.Instance.PlayEffect( CONST.SE_Close );
			PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.ImproveSuccess);
		}
	}
}
