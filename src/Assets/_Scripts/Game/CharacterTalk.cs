/*
 * Speech bubble for one unit. SetTalkInfo records the unit and its ownership, resets the bubble
 * and builds the talk sequence. Each run picks a random line from the unit's intimacy tier, pops
 * the bubble in over 0.25 s and plays the matching voice. It then holds 5 s, shrinks, waits 15 s
 * and, when looping, builds a fresh sequence. PauseTalk, PlayTalk and StopTalk control that
 * sequence from outside.
 */
using DG.Tweening;
using ElneRo;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CharacterTalk : MonoBehaviour
{
	public GameObject talk_obj;

	private Sequence talkSequence;

	private string unit_id;

	private int maxFavoriteLv;

	private bool isHaveUnit;

	public void SetTalkInfo(string uid, bool isLoop = false)
	{
		MasterClass.Game_Settings_Table_Data master_Data = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<MasterClass.Game_Settings_Table_Data>(ENUM.MasterData.game_settings_table_data);
		maxFavoriteLv = master_Data.role_level_max;
		unit_id = uid;
		isHaveUnit = MonoBehaviourSingleton<DataManager>.Instance.CheckHaveUnit(unit_id);
		Reset();
		SetTalk(isLoop);
	}

	private void SetTalk(bool isLoop)
	{
		// Shared by the text and voice callbacks, so the voice uses the same index as the shown
		// line; each voice array must be at least as long as its text array.
		int talkID = 0;
		if (talkSequence != null)
		{
			talkSequence.Kill(true);
		}
		talkSequence = DOTween.Sequence();
		// Prepended, so it runs at the start of each sequence and picks a new random line.
		talkSequence.PrependCallback(delegate
		{
			base.transform.localScale = Vector3.zero;
			string[] intimateTalkData = GetIntimateTalkData("TalkText");
			talkID = Random.Range(0, intimateTalkData.Length);
			string key = intimateTalkData[talkID];
			Utility.GetComponent<Text>(talk_obj, "Talk_Text").text = Localization.GetString(key);
		}).Append(base.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack))
			.AppendCallback(delegate
			{
				string[] intimateTalkData = GetIntimateTalkData("TalkVoice");
				string path = intimateTalkData[talkID];
				MonoBehaviourSingleton<AudioManager>.Instance.PlayVoice(path);
			})
			.AppendInterval(5f)
			.Append(base.transform.DOScale(Vector3.zero, 0.25f).SetEase(Ease.InBack))
			.AppendInterval(15f)
			.AppendCallback(delegate
			{
				if (isLoop)
				{
					SetTalk(true);
				}
			});
	}

	/// <summary>
	/// Any dataType other than "TalkText" returns the voice array for the tier.
	/// </summary>
	private string[] GetIntimateTalkData(string dataType)
	{
		MasterClass.Char_Intimacy_Data char_Intimacy_Data = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Char_Intimacy_Data>>(ENUM.MasterData.char_intimacy_data)[unit_id];
		switch (GetIntimateLv())
		{
		case 1:
			if (!(dataType == "TalkText"))
			{
				return char_Intimacy_Data.quality_voice_1;
			}
			return char_Intimacy_Data.quality_1;
		case 2:
			if (!(dataType == "TalkText"))
			{
				return char_Intimacy_Data.quality_voice_2;
			}
			return char_Intimacy_Data.quality_2;
		case 3:
			if (!(dataType == "TalkText"))
			{
				return char_Intimacy_Data.quality_voice_3;
			}
			return char_Intimacy_Data.quality_3;
		case 4:
			if (!(dataType == "TalkText"))
			{
				return char_Intimacy_Data.quality_voice_4;
			}
			return char_Intimacy_Data.quality_4;
		default:
			return new string[2];
		}
	}

	/// <summary>
	/// Favorite level below 20 gives tier 1, 20–39 tier 2, 40–59 tier 3, and 60 up to
	/// role_level_max tier 4. Above the max it falls back to 1. Example: level 45 gives tier 3.
	/// </summary>
	private int GetIntimateLv()
	{
		if (GetFavoriteLv() < 20)
		{
			return 1;
		}
		if (GetFavoriteLv() >= 20 && GetFavoriteLv() < 40)
		{
			return 2;
		}
		if (GetFavoriteLv() >= 40 && GetFavoriteLv() < 60)
		{
			return 3;
		}
		if (GetFavoriteLv() >= 60 && GetFavoriteLv() <= maxFavoriteLv)
		{
			return 4;
		}
		return 1;
	}

	/// <summary>
	/// A unit that is not owned counts as level 1, which gives tier 1.
	/// </summary>
	private int GetFavoriteLv()
	{
		if (isHaveUnit)
		{
			return MonoBehaviourSingleton<DataManager>.Instance.GetUnitData(unit_id).favorite_lv;
		}
		return 1;
	}

	/// <summary>
	/// Also stops any pending delayed PlayTalk and the current voice. isReStart rewinds the
	/// sequence to its start.
	/// </summary>
	public void PauseTalk(bool isReStart = false)
	{
		StopAllCoroutines();
		talkSequence.Pause();
		MonoBehaviourSingleton<AudioManager>.Instance.StopVoice();
		if (isReStart)
		{
			talkSequence.Goto(0f);
		}
	}

	public bool CheckIsSameUnit(string id)
	{
		return id == unit_id;
	}

	public void StopTalk()
	{
		talkSequence.Kill(true);
		base.transform.localScale = Vector3.zero;
	}

	/// <summary>
	/// Starts the sequence after delayTime seconds via a coroutine, which PauseTalk cancels.
	/// </summary>
	public void PlayTalk(float delayTime = 0f)
	{
		StartCoroutine(DelayPlayTalk(delayTime));
	}

	private IEnumerator DelayPlayTalk(float delayTime)
	{
		yield return new WaitForSeconds(delayTime);
		talkSequence.Play();
	}

	public void Reset()
	{
		talkSequence.Kill(true);
		base.transform.localScale = Vector3.zero;
	}
}
