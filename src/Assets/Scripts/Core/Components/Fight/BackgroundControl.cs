/*
 * Places a background piece under the gameplay background's child layer named after its Type, and
 * anchors it to the top, centre or bottom of that layer. Pieces are laid side by side by index,
 * and SetInfo depends on Awake having already cached the RectTransform.
 */
using UnityEngine;

public class BackgroundControl : MonoBehaviour
{
	#region Variable
	public enum Type
	{
		Bottom = 1,
		Middle = 2,
		Top = 3
	}

	private RectTransform m_Rect;
	private Type m_Type;
	
	private readonly Vector2 MIDDLETOP = new Vector2(0.5f, 1);
	private readonly Vector2 MIDDLE = new Vector2(0.5f, 0.5f);
	private readonly Vector2 MIDDLEBOT = new Vector2(0.5f, 0);
	#endregion
	
	#region Function
	public void SetInfo(Type type, int index)
	{
		m_Type = type;
		// The layer is looked up by the enum's name, so the child objects must be named exactly
		// Bottom, Middle and Top.
		Transform parent = ElneRo.Utility.GetGameObject(ElneRo.MonoBehaviourSingleton<GameplayManager>.Instance.GetBackgroundTransform().gameObject, m_Type.ToString()).GetComponent<Transform>();
		transform.SetParent(parent);

		switch(m_Type)
		{
			case Type.Top:
				m_Rect.anchorMin = MIDDLETOP;
				m_Rect.anchorMax = MIDDLETOP;
				m_Rect.pivot = MIDDLETOP;
				break;
			case Type.Middle:
				m_Rect.anchorMin = MIDDLE;
				m_Rect.anchorMax = MIDDLE;
				m_Rect.pivot = MIDDLEBOT;
				break;
			case Type.Bottom:
				m_Rect.anchorMin = MIDDLEBOT;
				m_Rect.anchorMax = MIDDLEBOT;
				m_Rect.pivot = MIDDLEBOT;
				break;
		}

		// Pieces tile horizontally in steps of 1920, so index 2 gives x = 3840, before the fixed
		// scale of 2.
		m_Rect.anchoredPosition = new Vector2(1920 * index, 0);
		m_Rect.localScale = new Vector3(2, 2, 1);
	}
	#endregion
	
	#region Private
	private void Awake()
	{
		m_Rect = GetComponent<RectTransform>();
	}
	#endregion
}
