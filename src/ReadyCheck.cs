/*
 * Unity component holding a ready flag, false until set, that callers toggle and query.
 */
using UnityEngine;

/// <summary>
/// Ready check.
/// </summary>
public class ReadyCheck : MonoBehaviour
{
	private bool m_IsReady;

	public bool IsReady { get { return m_IsReady; } }

	public void SetIsReady(bool isReady)
	{
		m_IsReady = isReady;
	}
}
