/*
 * Fills one row of the guild war defence results, with the attacking guild on side 0 and the
 * defending guild on side 1, then animates the row in. SetResult reads entry index of the defence
 * result list. It fills in scores, localized names, power, a result label and a guild icon, and
 * picks gradient colours from each side's status. Each colour array is a pair: the top and bottom
 * colour of the label's TextGradient.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ElneRo;

public class ResultGuild_OneSlot : MonoBehaviour, IReset {
	public GameObject whole_Obj;
	public ParticleSystem turn_Particle;
	public Text[] scoreTop_Text = new Text[2];
	public Text[] score_Text = new Text[2];
	public Text[] name_Text = new Text[2];
	public Text[] power_Text = new Text[2];
	public Text[] winlose_Text = new Text[2];
	public Image[] guildIcon_Image = new Image[2];

	/// <summary>
	/// These are label keys indexed by a side's status, 0, 1 or 2. Any other status indexes past
	/// the end and throws before the colour switches run.
	/// </summary>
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

	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void SetResult(int index){
		// Scale is zeroed first, so the row starts hidden and the sequence at the end can grow it
		// back to full size.
		whole_Obj.transform.localScale = new Vector3(0,0,0);

		APIClass.System_Corps_War_Def_Result.resultData TempData;
		TempData = GameAPI.Instance.GetSystem_Corps_War_Def_Result().list[index];
		score_Text[0].text = "＋" + TempData.atk_data.score;
		score_Text[1].text = "＋" + TempData.def_data.score;
		name_Text[0].text = Localization.GetString(TempData.atk_data.name);
		name_Text[1].text =  Localization.GetString(TempData.def_data.name);
		power_Text[0].text = Localization.GetString ("025000043", TempData.atk_data.power);
		power_Text[1].text = Localization.GetString ("025000043", TempData.def_data.power);
		winlose_Text[0].text = Localization.GetString (winlosedraw [TempData.atk_data.status]);
		winlose_Text[1].text =  Localization.GetString (winlosedraw [TempData.def_data.status]);
		// The sprite name is the fixed prefix plus the icon number, so corps_icon 3 loads
		// "guild_icon_guild3".
		guildIcon_Image [0].sprite = SpriteManager.Instance.LoadSprite ("guild_icon_guild" + TempData.atk_data.corps_icon); 
		guildIcon_Image [1].sprite = SpriteManager.Instance.LoadSprite ("guild_icon_guild" + TempData.def_data.corps_icon);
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

		// The particle starts at once, and the scale-up begins after a 0.5 second pause and lasts
		// 0.25 seconds. SetEase is called on the sequence, so OutBack applies to its whole
		// timeline.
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
