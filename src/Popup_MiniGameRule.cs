/*
 * Shows a fixed title and one of three rule texts chosen by the mini-game type passed in, and
 * closes on its button.
 */
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 小遊戲的規則說明 (Game_1_Main, Game_2_Main, Game_3_Main開始前與點規則按鈕時)
/// </summary>
public class Popup_MiniGameRule : GamePanel
{
	public Text titleText;
	public Text ruleText;
	public GameObject closeButton;

	void Start()
	{
		EventListener.Get(closeButton).onClick = OnClick;
	}

	/// <summary>
	/// data: MiniGame.GameType
	/// </summary>
	public override void SetInfo(params object[] data)
	{
		MiniGame.GameType type = (MiniGame.GameType)data[0];
		titleText.text = Localization.GetString("805020289");
		// Game_1 and Game_2 have their own keys; any other type gets the third key.
		ruleText.text = Localization.GetString(type == MiniGame.GameType.Game_1 ? "805020287" : type == MiniGame.GameType.Game_2 ? "805020288" : "805020352");
	}

	private void OnClick(GameObject obj)
	{
		MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
		MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.MiniGameRule);
	}
}
