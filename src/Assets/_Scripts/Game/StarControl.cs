using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 星級顯示: 依數量複製星星物件 (star_Obj 為樣板, 不顯示)
/// </summary>
public class StarControl : MonoBehaviour
{
	public GameObject star_Obj;

	private List<GameObject> m_StarList = new List<GameObject>();

	/// <summary>
	/// 顯示 amount 顆星
	/// </summary>
	public void SetAmount(int amount)
	{
		star_Obj.SetActive(false);
		while (m_StarList.Count < amount)
		{
			GameObject star = Object.Instantiate(star_Obj, star_Obj.transform.parent);
			star.name = m_StarList.Count.ToString();
			m_StarList.Add(star);
		}
		for (int i = 0; i < m_StarList.Count; i++)
		{
			m_StarList[i].SetActive(i < amount);
		}
	}
}
