/*
 * Fills the mini-game result popup with MiniGameManager's current and top score and, when
 * requested, the summed reward quantities from the last House_Game_Result reply. The top score
 * shown is the larger of the two scores, and the new-record marker shows only when the score
 * strictly beats the stored top. Confirm closes the popup and loads the Room scene.
 */
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 小遊戲結束: 分數、最高分與伺服器給的獎勵 (House_Game_Result), 確認後回到房間
/// </summary>
public class Popup_MiniGameResult : GamePanel
{
	public Text titleText;
	public Text scoreTitleText;
	public Text scoreText;
	public Text topScoreTitleText;
	public Text topScoreText;
	public Text rewardTitleText;
	public Text rewardText;
	public GameObject newRecordObj;
	public GameObject confirmButton;
	public Text confirmText;

	void Start()
	{
		EventListener.Get(confirmButton).onClick = OnClick;
	}

	/// <summary>
	/// data: MiniGame.GameType, 各種目標的得分, 是否顯示獎勵
	/// </summary>
	public override void SetInfo(params object[] data)
	{
		// Only the third element is read; if it is absent or false the reward line is hidden.
		bool showReward = data.Length > 2 && (bool)data[2];
		int score = MonoBehaviourSingleton<MiniGameManager>.Instance.Score;
		int topScore = MonoBehaviourSingleton<MiniGameManager>.Instance.TopScore;

		titleText.text = Localization.GetString("805020290");
		scoreTitleText.text = Localization.GetString("805020292");
		topScoreTitleText.text = Localization.GetString("805020291");
		rewardTitleText.text = Localization.GetString("805020293");
		confirmText.text = Localization.GetString("016000005");
		scoreText.text = score.ToString();
		// Example: score 120 against top 100 shows 120 and the marker; score 100 against top 100
		// shows no marker.
		topScoreText.text = Mathf.Max(score, topScore).ToString();
		newRecordObj.SetActive(score > topScore);

		// Adds quantities of every reward entry regardless of type, and stays 0 when hidden or
		// when the reply has no rewards.
		int reward = 0;
		APIClass.House_Game_Result result = MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Game_Result();
		if (showReward && result != null && result.received_reward != null)
		{
			foreach (APIClass.House_Game_Result.Received_Reward one in result.received_reward)
			{
				reward += one.quantity;
			}
		}
		rewardText.gameObject.SetActive(showReward);
		rewardText.text = reward.ToString();
	}

	private void OnClick(GameObject obj)
	{
		MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
		MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.MiniGameResult);
		// The popup is closed before the scene load starts.
		MonoBehaviourSingleton<GameManager>.Instance.LoadScenes("Room");
	}
}
