/*
 * Shows a pop-up listing every positive stat bonus for either guardians or beasts, placed beside a
 * target transform. Play sets the title and state, moves the pop-up, clears its scale, rebuilds
 * the rows and scales it in, while Stop scales it out. Each row is a pooled stat object filled by
 * one Generate coroutine per stat. The background and panel heights are then sized from the row
 * count.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BonusToolTip : MonoBehaviour
{
	#region Variable
	public enum TipType
	{
		Guardian,
		Beast
	}

	public GameObject stat_Obj;
	public GameObject none_Obj;
	public Text title_Text;
	public ScrollRect scrollRect;
	
	private RectTransform m_SelfRect;
	private bool m_HasInit = false;
	
	private Sequence m_Sequence;
	
	private bool m_IsOn;
	private TipType m_TipType;
	
	private readonly string OBJ_NAME = "BonusToolTip_StatObj";
	/// <summary>
	/// Height of one stat row, which SetInfo multiplies by the row count.
	/// </summary>
	private readonly float HEIGHT = 163.3f;

	private List<GameObject> m_StatObjList = new List<GameObject>();
	#endregion

	#region Property
	public bool IsOn { get { return m_IsOn; } }
	public TipType Type { get { return m_TipType; } }
	#endregion

	#region Function
	public void Play(Transform targetTransform, TipType type)
	{
		title_Text.text = ElneRo.Localization.GetString((int)type == 0 ? "038000046" : "038000088");
		
		gameObject.SetActive(true);
		m_IsOn = true;
		m_TipType = type;
		
		Transform tempParent = m_SelfRect.parent;
		m_SelfRect.SetParent(targetTransform);
		// Reparenting briefly applies the offset of 70 in the target's local space, and restoring
		// the old parent keeps the resulting world position.
		m_SelfRect.anchoredPosition = new Vector3(70, 0);
		m_SelfRect.SetParent(tempParent);
		
		Reset();
		SetInfo();
		InAnimation();
	}

	public void Stop()
	{
		m_IsOn = false;
		OutAnimation();
	}
	#endregion
	
	#region Private
	private void Awake()
	{
		m_SelfRect = GetComponent<RectTransform>();
	}
	
	private void Reset()
	{
		m_SelfRect.localScale = Vector3.zero;
	}
	
	private void InAnimation()
	{
		// Kills a still-running scale-in so two sequences never drive the scale at once.
		if (m_Sequence != null && m_Sequence.IsPlaying()) 
			m_Sequence.Kill();
		
		m_Sequence = DOTween.Sequence();
		m_Sequence.Append(m_SelfRect.DOScale(new Vector3(1, 1, 1), 0.25f).SetEase(Ease.OutBack));
		// Once the pop-up is fully open, the list scrolls back to its top.
		m_Sequence.AppendCallback(() =>
		{
			scrollRect.verticalNormalizedPosition = 1;
		});
	}
	
	private void OutAnimation()
	{
		if (m_Sequence != null && m_Sequence.IsPlaying())
			m_Sequence.Kill();

		// This also kills any other tween on the rect, such as an earlier scale-out, before
		// starting the new one.
		DOTween.Kill(m_SelfRect);
		m_SelfRect.DOScale(Vector3.zero, 0.1f).SetEase(Ease.InBack);
	}

	IEnumerator Generate(ENUM.StatType type, float tempValue)
	{
		GameObject tempObj = ElneRo.MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(OBJ_NAME, stat_Obj, m_StatObjList);
		Image iconImage = ElneRo.Utility.GetComponent<Image>(tempObj, "Icon_Image");
		Text statText = ElneRo.Utility.GetComponent<Text>(tempObj, "Stat_Text");

		statText.text = ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString((int) type) + " :  " +  string.Format("<color=#3fff87>+ {0}</color>", ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetValueString((int) type, tempValue, true));
		iconImage.sprite = ElneRo.MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.FIGHTING_ICON_DEFAULT_NAME + ((int) type).ToString());

		tempObj.SetActive(true);
		
		// The row shows for one frame, hides until SpriteManager's Count drops to zero, then shows
		// again a frame later.
		yield return null;

		tempObj.SetActive(false);

		yield return new WaitUntil(() => (ElneRo.MonoBehaviourSingleton<SpriteManager>.Instance.Count <= 0));
		
		yield return null;

		tempObj.SetActive(true);
	}
	
	private void SetInfo()
	{
		// Returns the rows from the previous showing to the pool before rebuilding.
		ElneRo.MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(OBJ_NAME, m_StatObjList);
		
		foreach(ENUM.StatType temp in System.Enum.GetValues(typeof(ENUM.StatType)))
		{
			if(temp == ENUM.StatType.None)
				continue;
			
			float tempValue = (int) m_TipType == 0 ? ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetAllGuardianStat(temp) : ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetAllMythMonsterStat(temp);
			// StartCoroutine runs Generate up to its first yield before returning, so each row's
			// spawn call has already happened when the list count is read below.
			if (tempValue > 0)
				StartCoroutine(Generate(temp, tempValue));
		}
		
		RectTransform tempRect = ElneRo.Utility.GetComponent<RectTransform>(gameObject, "Background_Image");
		RectTransform tempPanel = ElneRo.Utility.GetComponent<RectTransform>(gameObject, "Background_Image/Panel");
		none_Obj.SetActive(m_StatObjList.Count <= 0);
		// Example: 0 rows clamp up to 163.3, 2 rows give 326.6, and 4 rows give 653.2, clamped to
		// 500. The panel is always 100 shorter than the background.
		float tempHeight = HEIGHT * m_StatObjList.Count;
		tempHeight = Mathf.Clamp(tempHeight, HEIGHT, 500);
		tempRect.sizeDelta = new Vector2(tempRect.sizeDelta.x, tempHeight);
		tempPanel.sizeDelta = new Vector2(tempPanel.sizeDelta.x, tempHeight - 100);
	}
	#endregion
}
