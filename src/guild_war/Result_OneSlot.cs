/*
 * Fills one row of the guild war attack results, with the attacker on side 0 and the defender on
 * side 1, and animates it in the same way as the guild result row. Names pass through
 * DataManager.GetNickName before localization, and a side with zero power gets a fixed name
 * instead. The scores are kept in winScore, and myself_Obj marks rows where the current player is
 * one of the two sides. Start sets the fixed labels once, separately from SetResult.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ElneRo;

public class Result_OneSlot : MonoBehaviour, IReset {
	public GameObject whole_Obj;
	public GameObject myself_Obj;
	public Text myself_Text;
	public ParticleSystem turn_Particle;
	public Text[] scoreTop_Text = new Text[2];
	public Text[] score_Text = new Text[2];
	public Text[] name_Text = new Text[2];
	public Text[] power_Text = new Text[2];
	public Text[] winlose_Text = new Text[2];

	string[] winlosedraw = {
		"025000046",
		"025000011",
		"025000010"
	};
	string[] winColor = {
		"fef22b",
		"fff5ce"
	};
	string[] loseColor = {
		"a0a0a0",
		"ffffff"
	};
	string[] drawColor = {
		"85f080",
		"ffffff"
	};
	/// <summary>
	/// Holds the attacker and defender scores from the last SetResult call, in the same side order
	/// as the text arrays.
	/// </summary>
	public int[] winScore = new int[2] {0,0};

	void Start () {
		myself_Text.text = Localization.GetString("024000217");
		scoreTop_Text[0].text = Localization.GetString ("024000216");
		scoreTop_Text[1].text = Localization.GetString ("024000216");
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void SetResult(int index){
		whole_Obj.transform.localScale = new Vector3(0,0,0);

		APIClass.System_Corps_War_Atk_Result.ResultData TempData;
		TempData = GameAPI.Instance.GetSystem_Corps_War_Atk_Result().list[index];
		score_Text[0].text = "＋" + TempData.atk_data.score;
		score_Text[1].text = "＋" + TempData.def_data.score;
		winScore[0] = TempData.atk_data.score;
		winScore[1] = TempData.def_data.score;
		name_Text[0].text = Localization.GetString(DataManager.Instance.GetNickName(TempData.atk_data.name));
		name_Text[1].text =  Localization.GetString(DataManager.Instance.GetNickName(TempData.def_data.name));
		power_Text[0].text = Localization.GetString ("025000043", TempData.atk_data.power);
		power_Text[1].text = Localization.GetString ("025000043", TempData.def_data.power);

		// The status must be 0, 1 or 2 to index winlosedraw. Any other value throws here, before
		// the colour switches run.
		winlose_Text[0].text = Localization.GetString (winlosedraw [TempData.atk_data.status]);
		winlose_Text[1].text =  Localization.GetString (winlosedraw [TempData.def_data.status]);
		// Only one side is replaced. If both sides have zero power, only the attacker's name
		// becomes the fixed text, because the defender check is an else branch.
		if (TempData.atk_data.power == 0) {
			name_Text [0].text = Localization.GetString ("024000411");
		} else if (TempData.def_data.power == 0) {
			name_Text [1].text = Localization.GetString ("024000411");
		}
		// Status 0 picks drawColor, 1 winColor and 2 loseColor. Element 0 of each pair is the
		// gradient top and element 1 the bottom.
		switch (TempData.atk_data.status) {
		case 0://비김
			winlose_Text [0].gameObject.GetComponent <TextGradient>().topColor = Utility.HexToColor (drawColor [0]);
			winlose_Text [0].gameObject.GetComponent <TextGradient>().bottomColor = Utility.HexToColor (drawColor [1]);
			break;
		case 1://이김
			winlose_Text [0].gameObject.GetComponent <TextGradient>().topColor = Utility.HexToColor (winColor [0]);
			winlose_Text [0].gameObject.GetComponent <TextGradient>().bottomColor = Utility.HexToColor (winColor [1]);
			break;
		case 2://짐
			winlose_Text [0].gameObject.GetComponent <TextGradient>().topColor = Utility.HexToColor (loseColor [0]);
			winlose_Text [0].gameObject.GetComponent <TextGradient>().bottomColor = Utility.HexToColor (loseColor [1]);
			break;
		}
		switch (TempData.def_data.status) {
		case 0:
			winlose_Text [1].gameObject.GetComponent <TextGradient>().topColor = Utility.HexToColor (drawColor [0]);
			winlose_Text [1].gameObject.GetComponent <TextGradient>().bottomColor = Utility.HexToColor (drawColor [1]);
			break;
		case 1:
			winlose_Text [1].gameObject.GetComponent <TextGradient>().topColor = Utility.HexToColor (winColor [0]);
			winlose_Text [1].gameObject.GetComponent <TextGradient>().bottomColor = Utility.HexToColor (winColor [1]);
			break;
		case 2:
			winlose_Text [1].gameObject.GetComponent <TextGradient>().topColor = Utility.HexToColor (loseColor [0]);
			winlose_Text [1].gameObject.GetComponent <TextGradient>().bottomColor = Utility.HexToColor (loseColor [1]);
			break;
		}
		// The row names and the player's own nickname all go through GetNickName, so the
		// comparison uses the same form of each name. A match on either side shows the marker.
		// Otherwise it is explicitly hidden, so a slot filled again does not keep the marker from
		// an earlier row.
		if (DataManager.Instance.GetNickName(TempData.atk_data.name) == DataManager.Instance.GetNickName(GameAPI.Instance.GetPlayer_Me().user_data.nickname) || DataManager.Instance.GetNickName(TempData.def_data.name) == DataManager.Instance.GetNickName(GameAPI.Instance.GetPlayer_Me().user_data.nickname))
		{
			myself_Obj.SetActive(true);
		}
		else{
			myself_Obj.SetActive(false);
		}
		// The timing matches the guild row: the particle plays at once, then after a 0.5 second
		// wait the row scales to full size over 0.25 seconds with OutBack easing.
		Sequence mySequence = DOTween.Sequence ();
		mySequence
			.PrependCallback(() => {
				turn_Particle.Play();
			})
			.AppendInterval(0.5f)
			.Append(whole_Obj.transform.DOScale(new Vector3(1,1,1), 0.25f))
			.SetEase (Ease.OutBack);
	}

	public void Reset() {
	}
}
