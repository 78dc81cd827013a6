/*
 * Shows one sound entry in a list and reports clicks on it. SetInfo stores the entry's data and
 * redraws it. A null voice_field marks the entry as locked, which shows an overlay and hides the
 * icon. Clicks arrive through the listener set in Awake.
 */
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class Sound_OneSlot2 : MonoBehaviour
{
  public delegate void SoundSlotDelegate( string voice_name, string word_name);
  public SoundSlotDelegate OnSoundClick;
	public Text voiceTitle;
	public Text voiceNum;
	public GameObject lockedObj;
	public Image soundIcon;

	private string voice_id;
	private string voice_title;
	private string grade_name;
	private string voice_field;
	private string word_field;
	private void Awake()
	{
		RegisterBtnEvent();
	}

	public void SetInfo(string _voice_id, string _voice_title, string _grade, string _grade_name, string _voice_field, string _word_field)
	{
		voice_id = _voice_id;
		voice_title = _voice_title;
		grade_name = _grade_name;
		voice_field = _voice_field;
		word_field = _word_field;

		RefreshUI();
	}

	public void RegisterBtnEvent()
	{
		EventListenerScroll.Get(gameObject).onClick = OnClickFunction;
	}

	private void OnClickFunction(GameObject soundObj)
	{
		// Clicks are ignored while the slot is locked or nobody has subscribed.
		if (soundObj == gameObject && voice_field != null && OnSoundClick != null)
		{
			OnSoundClick(voice_field, word_field);
		}
	}

	private void RefreshUI()
	{
		// Resets to the unlocked look first, so a slot that was locked before draws correctly once
		// it gets a voice.
		lockedObj.SetActive(false);
		voiceTitle.text = Localization.GetString(voice_title);
		voiceNum.text = voice_id;
		soundIcon.gameObject.SetActive(true);

		if (voice_field == null)
		{
			lockedObj.SetActive(true);
			soundIcon.gameObject.SetActive(false);
			// The locked message fills the localized grade name into a format string.
			Utility.GetComponent<Text>(lockedObj, "Locked_Text").text = Localization.GetString("035000012", Localization.GetString(grade_name));
		}
	}
}
