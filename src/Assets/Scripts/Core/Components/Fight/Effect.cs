/*
 * Wraps one combat visual effect, either a Spine skeleton or a particle hierarchy, which
 * LoadResource loads from asset bundles. Callers set the Spine flag and IDs, load the effect, then
 * play it. Spine start, event and complete callbacks are forwarded along with the source and
 * target AIs. Speed changes from the source AI, or from GameplayManager when there is none,
 * rescale the particles, animators, skeleton and listed sequences. A one-shot particle despawns
 * itself, while Destroy and DestroyImmediate unsubscribe from the speed source and hand the object
 * back to EffectManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ElneRo;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class Effect : MonoBehaviour
{
	#region Variable
	public delegate void AnimationDelegate(Effect effect, BasicAI fromAI, BasicAI targetAI, string animationName);
	public delegate void EventDelegate(Effect effect, BasicAI fromAI, BasicAI targetAI, string eventName);
	
	public EventDelegate onEvent = null;
	public AnimationDelegate onAnimationComplete = null;
	public AnimationDelegate onAnimationStart = null;
	
	private SkeletonGraphic m_Skeleton;
	private RectTransform m_SelfRect;
	private ParticleSystem m_Particle;
	private Canvas m_SelfCanvas;
	
	private BasicAI m_FromAI;
	private BasicAI m_TargetAI;
	
	private UnityAction m_TargetAction;
	/// <summary>
	/// These are the tweens that follow this effect's speed; sequences created elsewhere join
	/// through AddSequence.
	/// </summary>
	private List<Sequence> m_SequenceList = new List<Sequence>();

	private bool m_IsSpine;
	private string m_ID;
	private string m_SkillID;
	private int m_Type;
	#endregion
	
	#region Property
	public RectTransform SelfRect { get { return m_SelfRect; } }
	public string ID { get { return m_ID; } }
	public string SkillID { get { return m_SkillID; } }
	public int Type { get { return m_Type; } }
	public UnityAction TargetAction { get { return m_TargetAction; } }
	public Vector2 Position
	{
		get { return m_SelfRect.anchoredPosition; }
		set { m_SelfRect.anchoredPosition = value; }
	}
	public BasicAI TargetAI { get { return m_TargetAI; } }
	public float DeltaTime { get { return MonoBehaviourSingleton<GameplayManager>.Instance.DeltaTime; } }
	#endregion

	#region Function
	/// <summary>
	/// Reuses an Effect already on the object rather than adding a second one.
	/// </summary>
	public static Effect Add(GameObject go)
	{
		Effect effect = go.GetComponent<Effect>();
		
		if (effect == null)
			effect = go.AddComponent<Effect>();
		
		return effect;
	}
	
	public void PlaySpineAnimation(int layer, string name, bool isLoop)
	{
		m_Skeleton.AnimationState.SetAnimation(layer, name, isLoop);
	}
	
	public void PlayParticle(ParticleSystem particle, bool isLoop)
	{
		m_Particle = particle;
		
		if (m_Particle != null) 
		{
			ParticleSystem.MainModule temp = m_Particle.main;
			// Loop is set before Play; a looping particle gets no scheduled stop or despawn here.
			temp.loop = isLoop;
			m_Particle.Play();
			
			// Example: a root lasting 2 s with children lasting 1 s and 3 s gives 3, so the stop
			// fires after 4 s.
			float tempTime = ParticleTime(m_Particle.transform);
			
			if (isLoop == false)
			{
				Sequence tempSequence = DOTween.Sequence();
				if (m_SequenceList.Contains(tempSequence) == false)
					m_SequenceList.Add(tempSequence);
				
				tempSequence.AppendInterval(tempTime + 1).AppendCallback(() => 
				{
					if (m_Particle != null)
						m_Particle.Stop();
					
					// The target action is cleared after firing so it runs only once.
					if (m_TargetAction != null)
					{
						m_TargetAction();
						m_TargetAction = null;
					}

					if (m_SequenceList.Contains(tempSequence) == true)
						m_SequenceList.Remove(tempSequence);
					
					// Unity's overloaded null check is false once this component is destroyed, so
					// no despawn is attempted for an object destroyed during the wait.
					if (this != null)
						MonoBehaviourSingleton<EffectManager>.Instance.DespawnEffect(m_ID, gameObject);
				});
			}
		}
	}

	private float ParticleTime(Transform target)
	{
		// Starts at float.MinValue when the root has no ParticleSystem, so any child's duration
		// wins. Only direct children are checked, not deeper descendants.
		float returnFloat = target.GetComponent<ParticleSystem>() != null ? target.GetComponent<ParticleSystem>().main.duration : float.MinValue;

		foreach (Transform child in target)
		{
			if (child.GetComponent<ParticleSystem>() != null)
			{
				ParticleSystem.MainModule temp = child.GetComponent<ParticleSystem>().main;

				if (returnFloat < temp.duration)
					returnFloat = temp.duration;
			}
		}

		return returnFloat;
	}
	#endregion

	#region Set
	public void SetIsSpine(bool isSpine)
	{
		m_IsSpine = isSpine;
	}

	public void SetID(string id)
	{
		m_ID = id;
	}
	
	public void SetSkillID(string id)
	{
		m_SkillID = id;
	}
	
	public void SetType(int type)
	{
		m_Type = type;
	}

	/// <summary>
	/// Uses the absolute value for the canvas, then overwrites every renderer in the hierarchy,
	/// including this object's own, with that same order.
	/// </summary>
	public void SetSortingOrder(int targetOrder)
	{
		if (m_SelfCanvas == null)
			return;
		
		m_SelfCanvas.sortingOrder = Mathf.Abs(targetOrder);
		Renderer[] childRenderer = gameObject.GetComponentsInChildren<Renderer>();

		foreach (Renderer child in childRenderer)
			child.sortingOrder = m_SelfCanvas.sortingOrder;
	}
	
	/// <summary>
	/// Offsets each renderer's current order instead of replacing it. For example, a target of -5
	/// makes the canvas 5 and a renderer at 2 becomes 7; a second call adds again.
	/// </summary>
	public void AdditiveSortingOrder(int targetOrder)
	{
		if (m_SelfCanvas == null)
			return;
		
		m_SelfCanvas.sortingOrder = Mathf.Abs(targetOrder);
		Renderer[] childRenderer = gameObject.GetComponentsInChildren<Renderer>();
		
		foreach (Renderer child in childRenderer)
			child.sortingOrder = child.sortingOrder + m_SelfCanvas.sortingOrder;
	}

	public void SetTargetAction(UnityAction action)
	{
		m_TargetAction = action;
	}

	/// <summary>
	/// Destroy and DestroyImmediate undo this subscription using the same null test, so m_FromAI
	/// must stay unchanged until then.
	/// </summary>
	public void SetAI(BasicAI fromAI, BasicAI targetAI)
	{
		m_FromAI = fromAI;
		m_TargetAI = targetAI;

		if (m_FromAI != null)
			m_FromAI.onSpeed += SetSpeed;
		else
			MonoBehaviourSingleton<GameplayManager>.Instance.onSpeed += SetSpeed;
	}
	
	public void SetSpeed(float speed)
	{
		if (m_Particle != null)
			SetParticleSpeed(m_Particle.transform, speed);
		
		if (m_Skeleton != null)
			m_Skeleton.timeScale = speed;
		
		// Only sequences in the list follow speed changes, including the despawn timer that
		// PlayParticle adds.
		foreach (Sequence child in m_SequenceList)
		{
			if(child != null)
				child.timeScale = speed;
		}
	}
	
	public void AddSequence(Sequence tempSequence)
	{
		if (m_SequenceList.Contains(tempSequence) == false)
			m_SequenceList.Add(tempSequence);
	}
	
	public void RemoveSequence(Sequence tempSequence)
	{
		if (m_SequenceList.Contains(tempSequence) == true)
			m_SequenceList.Remove(tempSequence);
	}

	public bool IsPlaying(string name)
	{
		return (m_Skeleton.AnimationState.GetCurrent(0).Animation.Name == name);
	}
	
	private void SetParticleSpeed(Transform target, float speed)
	{
		if (target.GetComponent<ParticleSystem>() != null)
		{
			ParticleSystem.MainModule temp = target.GetComponent<ParticleSystem>().main;
			temp.simulationSpeed = speed;
		}
		
		if (target.GetComponent<Animator>() != null)
		{
			Animator temp = target.GetComponent<Animator>();
			temp.speed = speed;
		}

		// Recurses through the whole hierarchy so nested particles and animators follow the same
		// speed.
		foreach (Transform child in target)
			SetParticleSpeed(child, speed);
	}
	
	public void Destroy()
	{
		// Cleanup waits 0.5 s. The skeleton is then reset to its start animation and hidden,
		// matching the state LoadResource gives a newly added skeleton.
		Sequence tempSequence = DOTween.Sequence();
		tempSequence.AppendInterval(0.5f).AppendCallback(() => 
		{
			if (m_FromAI != null)
				m_FromAI.onSpeed -= SetSpeed;
			else
				MonoBehaviourSingleton<GameplayManager>.Instance.onSpeed -= SetSpeed;

			if (m_Skeleton != null)
			{
				m_Skeleton.startingAnimation = "start";
				SetAlpha(0);
			}
			
			if(this != null)
				MonoBehaviourSingleton<EffectManager>.Instance.DespawnEffect(m_ID, gameObject);
		});
	}
	
	public void DestroyImmediate()
	{
		if (m_FromAI != null)
			m_FromAI.onSpeed -= SetSpeed;
		else
			MonoBehaviourSingleton<GameplayManager>.Instance.onSpeed -= SetSpeed;

		if (this != null)
			MonoBehaviourSingleton<EffectManager>.Instance.DespawnEffect(m_ID, gameObject);
	}
	#endregion

	#region Load
	public void LoadResource(string id, UnityAction action = null)
	{
		if (m_IsSpine)
		{
			m_Skeleton = gameObject.GetComponent<SkeletonGraphic>();
			
			// A newly added skeleton starts invisible, so nothing shows before the bundle data and
			// the event hooks are ready.
			if (m_Skeleton == null)
			{
				m_Skeleton = gameObject.AddComponent<SkeletonGraphic>();
				SetAlpha(0);
				m_Skeleton.startingAnimation = "start";
			}
			
			MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadSpineEffect(id, m_Skeleton, () => 
			{
				// Alpha returns to 1 only after RegisterEvent has hooked the Spine callbacks.
				StartCoroutine(RegisterEvent(() => 
				{
					SetAlpha(1);
					
					if (action != null) 
						action();
				})); 
			});
		} 
		else
		{
			// Particle effects get no event hooks; the action runs when the bundle load calls
			// back.
			MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadParticleEffect(id, gameObject, () => 
			{
				if (action != null)
					action();
			});
		}
	}
	#endregion

	#region Private
	private void Awake()
	{
		// Each effect gets its own world-space canvas with override sorting, so the sorting
		// methods can order it apart from parent canvases.
		m_SelfCanvas = gameObject.GetComponent<Canvas>();
		
		if (m_SelfCanvas == null)
			m_SelfCanvas = gameObject.AddComponent<Canvas>();
		
		m_SelfCanvas.renderMode = RenderMode.WorldSpace;
		m_SelfCanvas.overrideSorting = true;
		m_SelfRect = gameObject.GetComponent<RectTransform>();
	}
	
	private IEnumerator RegisterEvent(UnityAction action = null)
	{
		// Initialize(true) rebuilds the skeleton from the loaded data. AnimationState can still be
		// null at this point, so the coroutine waits for it before subscribing.
		m_Skeleton.Initialize(true);
		yield return new WaitUntil(() => (m_Skeleton.AnimationState != null));

		if (m_IsSpine)
		{
			m_Skeleton.AnimationState.Complete += OnAnimationComplete;
			m_Skeleton.AnimationState.Event += OnAnimationEvent;
			m_Skeleton.AnimationState.Start += OnAnimationStart;
		}
		
		if (action != null)
			action();
	}
	
	private void OnAnimationEvent(TrackEntry entry, Spine.Event e)
	{
		if (onEvent != null)
			onEvent(this, m_FromAI, m_TargetAI, e.Data.Name);
	}

	private void OnAnimationStart(TrackEntry entry)
	{
		if (onAnimationStart != null)
			onAnimationStart(this, m_FromAI, m_TargetAI, entry.Animation.Name);
	}
	
	private void OnAnimationComplete(TrackEntry entry)
	{
		if (onAnimationComplete != null)
			onAnimationComplete(this, m_FromAI, m_TargetAI, entry.Animation.Name);
	}
	
	public void SetAlpha(float alpha)
	{
		if (m_Skeleton != null)
		{
			Color targetColor = m_Skeleton.color;
			targetColor.a = alpha;
			m_Skeleton.color = targetColor;
		}
	}
	#endregion
}
