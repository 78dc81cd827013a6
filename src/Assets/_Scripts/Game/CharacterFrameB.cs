/*
 * Drives one battle character frame. SetAI binds a BasicAI, hooks its HP, cooldown and status
 * callbacks, and starts a rotating status-icon display. CheckCD raises and lights the frame when
 * the cooldown is over and energy covers the cost, and lowers it otherwise. Auto casts the skill
 * only when a long list of battle conditions all hold; Cast then spends energy, reloads the
 * cooldown and blocks further casts for one second. While auto mode is on, AutoCheck calls Auto
 * about every 0.2 seconds. HP-bar, glow and icon animations run as DOTween sequences, which Stop
 * kills and OnDisable calls.
 */
using DG.Tweening;
using ElneRo;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CharacterFrameB : CharacterFrameSQ, IBattle
{
	private static readonly string OBJ_NAME = "CharacterFrameB_Obj";

	/// <summary>
	/// Number of status icons shown at once; StatusCheck pages through m_StatusList in groups of
	/// this size.
	/// </summary>
	private static readonly int STATUS_COUNT = 4;

	public GameObject status_Obj;

	public Image light_Image;

	public Image cd_Image;

	public Image hp_Image;

	public Text cost_Text;

	private BasicAI m_AI;

	private float m_HP;

	private float m_MaxHP;

	private Sequence m_Sequence;

	private Sequence m_LightSequence;

	private Sequence m_StatusSequence;

	private Sequence m_AutoSequence;

	/// <summary>
	/// Cleared by InnerCD for one second after each cast, so Auto cannot cast twice within that
	/// second.
	/// </summary>
	private bool m_CanCast = true;

	private List<string> m_StatusList = new List<string>();

	private List<GameObject> m_StatusObjList = new List<GameObject>();

	/// <summary>
	/// Set true only 0.25 s after SkillActive(true), once the raise tween has finished. Auto
	/// requires it, so no cast starts while the frame is still moving.
	/// </summary>
	private bool m_IsSkillActive;

	private string m_StoryID;

	/// <summary>
	/// Page index into m_StatusList, advanced every two seconds by StatusCheck and wrapped back to
	/// 0 once it passes the end.
	/// </summary>
	private int m_StatusIndex;

	public BasicAI AI
	{
		get
		{
			return m_AI;
		}
	}

	public void SetAdditionalInfo()
	{
		light_Image.gameObject.SetActive(false);
	}

	public void Stop()
	{
		if (m_Sequence != null)
		{
			m_Sequence.Kill();
		}
		if (m_LightSequence != null)
		{
			m_LightSequence.Kill();
		}
		if (m_StatusSequence != null)
		{
			m_StatusSequence.Kill();
		}
		if (m_AutoSequence != null)
		{
			m_AutoSequence.Kill();
		}
	}

	/// <summary>
	/// A null ai is ignored and keeps any earlier binding. onHP and onStatus are added with +=,
	/// while onCD and onSetCD replace whatever handler was there before.
	/// </summary>
	public void SetAI(BasicAI ai)
	{
		if (ai != null)
		{
			m_CanCast = true;
			m_AI = ai;
			base.gameObject.name = m_AI.ID;
			// HP starts full; the int cast drops any fraction of MaxHP.
			m_HP = (int)m_AI.MaxHP;
			m_MaxHP = (int)m_AI.MaxHP;
			m_AI.onHP += OnHP;
			m_AI.onCD = OnCD;
			m_AI.onSetCD = OnSetCD;
			m_AI.onStatus += OnStatus;
			m_IsSkillActive = false;
			SetCost();
			SetCD();
			// Draws the bar right away; since m_HP already equals hp, the tween runs from full to
			// full.
			OnHP(m_HP, m_MaxHP);
			onClick = OnClicked;
			StatusCheck();
			// Read once per binding. Auto clears it after playing the story, so the forced
			// tutorial story plays only once.
			m_StoryID = MonoBehaviourSingleton<EventManager>.Instance.GetPrologueStoryID(MonoBehaviourSingleton<GameplayManager>.Instance.StageID, m_AI.ID);
		}
	}

	/// <summary>
	/// Gives three outcomes for a live AI. A disabling status or an enemy side that isn't ready
	/// forces the frame down. A finished cooldown with enough energy raises it, if it isn't already
	/// up. An active frame whose cost energy no longer covers is lowered. Example: CD 0 of MaxCD 10
	/// gives a ratio of 0, and energy 5 against cost 3 raises it. A dead or unbound AI is always
	/// lowered.
	/// </summary>
	public void CheckCD()
	{
		if (m_AI != null && !m_AI.IsDead)
		{
			float num = m_AI.CD / m_AI.MaxCD;
			if (MonoBehaviourSingleton<StatusManager>.Instance.HasDisableStatus(m_AI) || !MonoBehaviourSingleton<AIManager>.Instance.IsEnemyReady)
			{
				m_IsSkillActive = false;
				SkillActive(m_IsSkillActive);
			}
			else if (num <= 0f && MonoBehaviourSingleton<GameplayManager>.Instance.Energy >= (int)m_AI.Cost && !m_IsSkillActive)
			{
				// m_IsSkillActive stays false here; SkillActive sets it after its 0.25 s delay.
				SkillActive(true);
			}
			else if (m_IsSkillActive && MonoBehaviourSingleton<GameplayManager>.Instance.Energy < (int)m_AI.Cost)
			{
				m_IsSkillActive = false;
				SkillActive(m_IsSkillActive);
			}
		}
		else
		{
			m_IsSkillActive = false;
			SkillActive(false);
		}
	}

	private void SetCost()
	{
		cost_Text.text = MonoBehaviourSingleton<SkillManager>.Instance.GetSkill2Cost(m_AI).ToString();
	}

	private void SetCD()
	{
		m_AI.SetMaxCD(MonoBehaviourSingleton<SkillManager>.Instance.GetSkill2CD(m_AI));
	}

	/// <summary>
	/// Clamps hp to 0..max. At 0 it lowers the frame, stops the glow and greys it. It then tweens
	/// the fill fraction from the stored m_HP to the new value over 0.25 s. Bar width is 245 ×
	/// fraction, and the sprite switches at fraction 0.2 or below. Example: max 100 going from 100
	/// to 15 shrinks the width from 245 to 36.75, and the sprite changes once the fraction passes
	/// 0.2.
	/// </summary>
	private void OnHP(float hp, float maxHP)
	{
		if (m_Sequence != null && m_Sequence.IsPlaying())
		{
			// Completing with callbacks runs the pending AppendCallback, so m_HP holds the last
			// target before it is read as oldValue below.
			m_Sequence.Complete(true);
		}
		m_MaxHP = maxHP;
		hp = Mathf.Clamp(hp, 0f, m_MaxHP);
		if (hp <= 0f)
		{
			m_IsSkillActive = false;
			SkillActive(false);
			if (m_LightSequence != null)
			{
				m_LightSequence.Kill();
			}
			Utility.SetColor(base.transform, Color.grey, null);
		}
		float oldValue = m_HP;
		float num = oldValue / m_MaxHP;
		float num2 = hp / m_MaxHP;
		Sequence sequence = (m_Sequence = DOTween.Sequence());
		sequence.Append(DOTween.To(() => num, delegate(float x)
		{
			num = x;
		}, num2, 0.25f)).OnUpdate(delegate
		{
			hp_Image.GetComponent<RectTransform>().sizeDelta = new Vector2(245f * num, 49f);
			string path = ((!(num > 0.2f)) ? "common_icon_character_amountbar03" : "common_icon_character_amountbar02");
			hp_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(path);
		}).AppendCallback(delegate
		{
			// m_HP is committed only when the tween ends, which is why a new OnHP completes the
			// old tween first.
			m_HP = hp;
		});
	}

	/// <summary>
	/// Instant, non-animated version of the bar update, dividing by the AI's current MaxHP rather
	/// than m_MaxHP.
	/// </summary>
	private void SetHP()
	{
		float num = m_HP / (int)m_AI.MaxHP;
		num = Mathf.Clamp(num, 0f, 1f);
		hp_Image.GetComponent<RectTransform>().sizeDelta = new Vector2(245f * num, 49f);
		string path = ((!(num > 0.2f)) ? "common_icon_character_amountbar03" : "common_icon_character_amountbar02");
		hp_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(path);
	}

	/// <summary>
	/// Ratio clamped to 0..1 drives the fill: full while cooling down, empty when ready.
	/// </summary>
	private void OnCD()
	{
		float num = m_AI.CD / m_AI.MaxCD;
		num = Mathf.Clamp(num, 0f, 1f);
		cd_Image.fillAmount = num;
	}

	private void OnSetCD()
	{
		SkillActive(false);
	}

	/// <summary>
	/// Kills tweens already on the RectTransform so raise and lower never run at once. Active means
	/// y 140 and scale 1.2; inactive means y 80 and scale 1. The glow loop starts when active and
	/// stops otherwise.
	/// </summary>
	private void SkillActive(bool isActive)
	{
		RectTransform component = base.gameObject.GetComponent<RectTransform>();
		DOTween.Kill(component);
		float num = ((!isActive) ? 80 : 140);
		float num2 = ((!isActive) ? 1f : 1.2f);
		component.DOAnchorPosY(num, 0.25f).SetEase(Ease.OutBack);
		component.DOScale(new Vector3(num2, num2, 1f), 0.25f).SetEase(Ease.OutBack);
		light_Image.gameObject.SetActive(isActive);
		if (isActive)
		{
			Sequence sequence = DOTween.Sequence();
			sequence.AppendInterval(0.25f).AppendCallback(delegate
			{
				m_IsSkillActive = true;
			});
			LightAnimation();
		}
		else if (m_LightSequence != null)
		{
			m_LightSequence.Kill();
		}
	}

	/// <summary>
	/// Each pass waits 0.1 s, runs Auto, waits 0.1 s more and calls itself again. The loop ends on
	/// the first pass after IsAuto turns false, or when Stop kills m_AutoSequence.
	/// </summary>
	public void AutoCheck()
	{
		if (MonoBehaviourSingleton<GameplayManager>.Instance.IsAuto)
		{
			m_AutoSequence = DOTween.Sequence();
			m_AutoSequence.AppendInterval(0.1f).AppendCallback(delegate
			{
				Auto();
			}).AppendInterval(0.1f)
				.AppendCallback(AutoCheck);
		}
	}

	/// <summary>
	/// Fades the glow from transparent to opaque white in 1 s and back in 0.5 s, then restarts.
	/// Killing m_LightSequence is the only way to end the loop.
	/// </summary>
	private void LightAnimation()
	{
		if (m_LightSequence != null)
		{
			m_LightSequence.Kill();
		}
		Color white = Color.white;
		white.a = 0f;
		light_Image.color = white;
		m_LightSequence = DOTween.Sequence();
		m_LightSequence.Append(light_Image.DOColor(Color.white, 1f)).Append(light_Image.DOColor(white, 0.5f)).AppendCallback(delegate
		{
			LightAnimation();
		});
	}

	/// <summary>
	/// Returns at once unless the game has started and is not paused, casting or in a stop phase. A
	/// cast also needs enough energy, the raised frame, at least one target, a live, unlocked, idle
	/// AI with no disabling status, a finished cooldown, m_CanCast, a ready enemy side and no slow
	/// motion.
	/// </summary>
	private void Auto()
	{
		if (MonoBehaviourSingleton<GameplayManager>.Instance.GameState != GameplayManager.State.Start || MonoBehaviourSingleton<GameplayManager>.Instance.IsPause || MonoBehaviourSingleton<GameplayManager>.Instance.IsCasting || MonoBehaviourSingleton<AIManager>.Instance.IsInStopPhase())
		{
			return;
		}
		BasicAI[] skill2Target = MonoBehaviourSingleton<SkillManager>.Instance.GetSkill2Target(m_AI);
		if (!m_AI.IsSearching && MonoBehaviourSingleton<GameplayManager>.Instance.Energy >= (int)m_AI.Cost && m_IsSkillActive && skill2Target != null && skill2Target.Length > 0 && !m_AI.IsDead && !MonoBehaviourSingleton<StatusManager>.Instance.HasDisableStatus(m_AI) && !m_AI.IsLocked && !m_AI.IsCasting && m_AI.CD / m_AI.MaxCD <= 0f && m_CanCast && MonoBehaviourSingleton<AIManager>.Instance.IsEnemyReady && !MonoBehaviourSingleton<GameplayManager>.Instance.IsSlowMo)
		{
			// On stage type 11 before the tutorial ends, the first eligible cast pauses the game
			// and plays the forced story instead of casting. Later casts run normally. Once
			// TutorialCount reaches 2, the tutorial is finished and auto mode is switched off
			// before that cast.
			if (MonoBehaviourSingleton<GameplayManager>.Instance.StageData.type == 11 && !MonoBehaviourSingleton<GameplayManager>.Instance.HasFinishedTutorial)
			{
				if (!string.IsNullOrEmpty(m_StoryID))
				{
					MonoBehaviourSingleton<GameplayManager>.Instance.TutorialCastCount();
					MonoBehaviourSingleton<GameplayManager>.Instance.Pause(true);
					MonoBehaviourSingleton<EventManager>.Instance.CheckEvent(EventManager.StoryType.GameplayForce, m_StoryID, null);
					m_StoryID = string.Empty;
				}
				else
				{
					if (MonoBehaviourSingleton<GameplayManager>.Instance.TutorialCount >= 2)
					{
						MonoBehaviourSingleton<GameplayManager>.Instance.FinishTutorial();
						MonoBehaviourSingleton<GameplayManager>.Instance.SetNotAuto();
					}
					Cast();
				}
			}
			else if (MonoBehaviourSingleton<GameplayManager>.Instance.StageData.type != 11 || MonoBehaviourSingleton<GameplayManager>.Instance.HasFinishedTutorial)
			{
				Cast();
			}
		}
	}

	/// <summary>
	/// InnerCD blocks recasts first. The ready flag is then cleared and the cooldown reloaded
	/// before energy is spent and the skill starts.
	/// </summary>
	private void Cast()
	{
		InnerCD();
		m_IsSkillActive = false;
		SetCD();
		MonoBehaviourSingleton<GameplayManager>.Instance.UseEnergy((int)m_AI.Cost, m_AI);
		MonoBehaviourSingleton<SkillManager>.Instance.PreCastSkill2(m_AI);
	}

	private void InnerCD()
	{
		m_CanCast = false;
		DOTween.Sequence().AppendInterval(1f).AppendCallback(delegate
		{
			m_CanCast = true;
		});
	}

	/// <summary>
	/// Also stops pending GenerateObj coroutines, which can leave an icon in its hidden phase.
	/// </summary>
	private void OnDisable()
	{
		Stop();
		StopAllCoroutines();
	}

	/// <summary>
	/// Despawns every shown icon. If the AI is alive, it spawns up to four icons from the current
	/// page and schedules itself again in 2 s with the next page. With four or fewer statuses the
	/// page stays 0. Example: with 6 statuses, page 0 shows 0–3 and page 1 shows 4–5; page 2 would
	/// start at 8, which is 6 or more, so it wraps to 0.
	/// </summary>
	private void StatusCheck()
	{
		if (m_StatusSequence != null && m_StatusSequence.IsPlaying())
		{
			m_StatusSequence.Complete(true);
		}
		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(OBJ_NAME, m_StatusObjList);
		if (m_AI.IsDead)
		{
			// A dead AI gets no icons, and no further page is scheduled.
			return;
		}
		int num = 0;
		if (m_StatusList.Count <= STATUS_COUNT)
		{
			m_StatusIndex = 0;
		}
		else if (m_StatusList.Count <= m_StatusIndex * STATUS_COUNT)
		{
			m_StatusIndex = 0;
		}
		num = m_StatusIndex * STATUS_COUNT;
		int num2 = 0;
		for (int i = num; i < m_StatusList.Count; i++)
		{
			// Unity cannot start a coroutine on an inactive object, so icons are spawned only
			// while it is active.
			if (base.gameObject.activeSelf)
			{
				StartCoroutine(GenerateObj(m_StatusList[i]));
			}
			num2++;
			if (num2 >= STATUS_COUNT)
			{
				break;
			}
		}
		m_StatusSequence = DOTween.Sequence();
		m_StatusSequence.AppendInterval(2f).AppendCallback(delegate
		{
			m_StatusIndex++;
			if (base.gameObject.activeSelf)
			{
				StatusCheck();
			}
		});
	}

	/// <summary>
	/// Takes a pooled copy of the status_Obj template into m_StatusObjList. It is named by status
	/// id, which is how OnStatus finds it, and placed first among its siblings. It shows for one
	/// frame, hides until SpriteManager.Count drops to 0, then shows again a frame later.
	/// </summary>
	private IEnumerator GenerateObj(string statusID)
	{
		MasterClass.Status_Data statusData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Status_Data>>(ENUM.MasterData.status_data)[statusID];
		GameObject tempObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(OBJ_NAME, status_Obj, m_StatusObjList);
		tempObj.name = statusID;
		tempObj.transform.SetParent(status_Obj.transform.parent);
		tempObj.transform.SetSiblingIndex(0);
		tempObj.GetComponent<Image>().color = Color.white;
		tempObj.GetComponent<Image>().sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(statusData.status_icon);
		tempObj.SetActive(true);
		yield return null;
		tempObj.SetActive(false);
		yield return new WaitUntil(() => MonoBehaviourSingleton<SpriteManager>.Instance.Count <= 0);
		yield return null;
		tempObj.SetActive(true);
	}

	/// <summary>
	/// Statuses whose icon fails StringCheck are ignored. Re-adding a known id moves it and its
	/// icon to the front. A new id is inserted at the front, and its icon is spawned only while
	/// page 0 is displayed. Removing an id despawns its icon.
	/// </summary>
	private void OnStatus(string statusID, bool isRemove)
	{
		if (!Utility.StringCheck(MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Status_Data>>(ENUM.MasterData.status_data)[statusID].status_icon))
		{
			return;
		}
		if (!isRemove)
		{
			if (m_StatusList.Contains(statusID))
			{
				Utility.MoveItemAtIndexToFront(m_StatusList, m_StatusList.IndexOf(statusID));
				foreach (GameObject statusObj in m_StatusObjList)
				{
					if (statusObj.name == statusID)
					{
						statusObj.transform.SetSiblingIndex(0);
						break;
					}
				}
			}
			else
			{
				m_StatusList.Insert(0, statusID);
				if (m_StatusIndex == 0 && base.gameObject.activeSelf)
				{
					StartCoroutine(GenerateObj(statusID));
				}
			}
			return;
		}
		if (!m_StatusList.Contains(statusID))
		{
			return;
		}
		m_StatusList.Remove(statusID);
		using (List<GameObject>.Enumerator enumerator = m_StatusObjList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				GameObject current = enumerator.Current;
				if (current.name == statusID)
				{
					MonoBehaviourSingleton<PoolManager>.Instance.Despawn(OBJ_NAME, current, true);
					// Removing inside the loop is followed by an immediate break, so the
					// enumerator is not advanced after the change.
					m_StatusObjList.Remove(current);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Resumes the game if a story is playing, such as the forced tutorial story Auto paused for,
	/// then tries a cast unless the stage type locks auto.
	/// </summary>
	private void OnClicked(string id, GameObject obj)
	{
		if (MonoBehaviourSingleton<EventManager>.Instance.IsPlaying)
		{
			MonoBehaviourSingleton<GameplayManager>.Instance.Pause(false);
		}
		if (!MonoBehaviourSingleton<GameplayManager>.Instance.StageTypeData.lock_auto)
		{
			Auto();
		}
	}
}
