/*
 * Moves a pooled arrow along its own up direction each frame and returns it to the pool once it
 * leaves the screen past its top, bottom or right edge, or when a hit calls Destroy. Shoot must
 * run first so the pool name and damage are set.
 */
using UnityEngine;
using DG.Tweening;
using ElneRo;

public class Game_3_Arrow : MonoBehaviour
{
	private string m_Name;
	private int m_Damage;
	public int Damage { get => m_Damage; }

	private float m_CDTime;
	private bool m_IsShoot;

	private float m_Speed = 10f;

	private int countTime;

	public void Shoot(Vector3 targetPos, string name, int damage)
	{
		m_Name = name;
		m_Damage = damage;
		GetComponent<BoxCollider2D>().enabled = true;
		m_IsShoot = true;
		transform.gameObject.SetActive(true);
		transform.localScale = Vector3.one;
	}
	private void Update()
	{
		transform.position += transform.up * Time.deltaTime * m_Speed;
		float screenWidth = Screen.width;
		float screenHeight = Screen.height;
		var screenPos = Camera.main.WorldToScreenPoint(transform.position);
		bool wait = screenPos.y > 0 && screenPos.y < screenHeight && screenPos.x < screenWidth;
		if (!wait)
		{
			Destroy();
		}
	}
	public void Destroy()
	{
		m_IsShoot = false;
		transform.DOKill();
		// Disabling the collider keeps a despawned arrow from triggering a second hit.
		GetComponent<BoxCollider2D>().enabled = false;
		PoolManager.Instance.Despawn(m_Name, gameObject);
	}
}
