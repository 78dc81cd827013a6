/*
 * Support-unit frame. SetAdditionalInfo shows the label, hides the glow and subscribes to game
 * state changes; when the state becomes Start, the glow loops and clicks are allowed. A click in
 * the started state, with no cast running and at least one target, greys the frame and casts the
 * support once. Clicks are also refused while the stage has a support story and the tutorial is
 * unfinished.
 */
using DG.Tweening;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class CharacterFrameSP : CharacterFrame, ISupport
{
	public Text support_Text;

	public Image light_Image;

	private BasicAI m_AI;

	private Sequence m_LightSequence;

	private bool m_CanClick;

	private bool m_ShouldBlock;

	public void SetAdditionalInfo()
	{
		support_Text.text = Localization.GetString("009000001");
		light_Image.gameObject.SetActive(false);
		if (m_LightSequence != null)
		{
			m_LightSequence.Kill();
		}
		// Each call adds another OnState handler with +=.
		MonoBehaviourSingleton<GameplayManager>.Instance.onState += OnState;
	}

	public void SetAI(BasicAI ai)
	{
		if (ai != null)
		{
			m_AI = ai;
			onClick = OnClicked;
			base.gameObject.SetActive(true);
		}
		else
		{
			base.gameObject.SetActive(false);
		}
		// Clicks stay off until OnState sees the Start state.
		m_CanClick = false;
		string supportStoryID = MonoBehaviourSingleton<EventManager>.Instance.GetSupportStoryID(MonoBehaviourSingleton<GameplayManager>.Instance.StageID);
		m_ShouldBlock = !string.IsNullOrEmpty(supportStoryID) && !MonoBehaviourSingleton<GameplayManager>.Instance.HasFinishedTutorial;
	}

	private void LightAnimation()
	{
		light_Image.gameObject.SetActive(true);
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

	private void Disable()
	{
		m_CanClick = false;
		Utility.SetColor(base.transform, Color.grey, null);
		if (m_LightSequence != null)
		{
			m_LightSequence.Kill();
		}
		light_Image.gameObject.SetActive(false);
	}

	private void OnState(GameplayManager.State state)
	{
		if (state == GameplayManager.State.Start)
		{
			LightAnimation();
			m_CanClick = true;
		}
	}

	private void OnClicked(string id, GameObject obj)
	{
		if (!m_ShouldBlock || MonoBehaviourSingleton<GameplayManager>.Instance.HasFinishedTutorial)
		{
			if (MonoBehaviourSingleton<GameplayManager>.Instance.GameState != GameplayManager.State.End && MonoBehaviourSingleton<GameplayManager>.Instance.GameState == GameplayManager.State.Start && !MonoBehaviourSingleton<GameplayManager>.Instance.IsCasting)
			{
				if (MonoBehaviourSingleton<EventManager>.Instance.IsPlaying)
				{
					MonoBehaviourSingleton<GameplayManager>.Instance.Pause(false);
				}
				BasicAI[] skill2Target = MonoBehaviourSingleton<SkillManager>.Instance.GetSkill2Target(m_AI);
				if (skill2Target != null && skill2Target.Length > 0 && m_CanClick)
				{
					// Disable clears m_CanClick and nothing here sets it again, so support casts
					// at most once per start.
					Disable();
					MonoBehaviourSingleton<AIManager>.Instance.CastSupport();
				}
			}
		}
	}
}
