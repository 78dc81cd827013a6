/*
 * Clones a template into at most four slots placed beside it, named with the template name plus an
 * index, and returns them so the caller can fill them. Only the first slot is reported to onFocus.
 * Populate destroys the previous clones first, so repeated calls never stack slots, and Reset does
 * the same as Clear.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 四錨點捲動區: 以樣板生成最多四格 (資料不足四筆時依筆數), 第一格為焦點;
/// 格子內容由呼叫端依資料索引設定 (onUpdate), onFocus 通知焦點格
/// </summary>
public class FourAnchorScrollSnap : MonoBehaviour
{
    private const int ANCHOR_COUNT = 4;

    private List<GameObject> m_ObjList = new List<GameObject>();

    public GameObject[] Populate(GameObject template, int count, UnityAction<GameObject, int> onFocus, UnityAction<GameObject, int> onUpdate)
    {
        Clear();
        // Example: count 10 gives 4 slots, count 2 gives 2, and a count of 0 or less gives none,
        // in which case onFocus is not called.
        int objCount = Mathf.Min(ANCHOR_COUNT, count);
        for (int i = 0; i < objCount; i++)
        {
            GameObject go = Instantiate(template, template.transform.parent);
            go.name = template.name + i;
            go.SetActive(true);
            m_ObjList.Add(go);
        }

        // 格子內容由呼叫端以回傳的格子設定, 這裡只通知焦點
        if (objCount > 0 && onFocus != null)
        {
            onFocus(m_ObjList[0], 0);
        }
        return m_ObjList.ToArray();
    }

    public void Clear()
    {
        for (int i = 0; i < m_ObjList.Count; i++)
        {
            Destroy(m_ObjList[i]);
        }
        m_ObjList.Clear();
    }

    public void Reset()
    {
        Clear();
    }
}
