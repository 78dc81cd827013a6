/*
 * Lays out caller-built rows for a vertical list. Populate moves each given object to its list
 * position in the hierarchy, activates it, keeps it in m_ItemList, hands it to the listener with
 * that index, and then scrolls to the top. Clear only forgets the kept rows and scrolls to the
 * top; the objects themselves stay active.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 角色列表捲動區: 呼叫端生成好的格子依序排入, 每格交給 listener 設定 (索引為排序後的位置), 重排時回到最上方
/// </summary>
public class FoldScroll : MonoBehaviour
{
    public ScrollRect scrollRect;

    private List<GameObject> m_ItemList = new List<GameObject>();

    public void Populate(List<GameObject> itemList, UnityAction<GameObject, int> listener)
    {
        m_ItemList.Clear();
        for (int i = 0; i < itemList.Count; i++)
        {
            GameObject item = itemList[i];
            item.transform.SetSiblingIndex(i);
            item.SetActive(true);
            m_ItemList.Add(item);

            if (listener != null)
            {
                listener(item, i);
            }
        }
        scrollRect.verticalNormalizedPosition = 1f;
    }

    public void Clear()
    {
        m_ItemList.Clear();
        scrollRect.verticalNormalizedPosition = 1f;
    }
}
