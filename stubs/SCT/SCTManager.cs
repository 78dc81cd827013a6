// Stand-in for the scrolling-combat-text asset's SCTManager: CombatText puts a Text with the given words, size and colour
// under the target at the given offset, floats it up while it fades out over LIFETIME seconds of game time, then
// destroys it. The manager is a hidden object made on first use and kept across scene loads.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SCTManager : MonoBehaviour
{
    private const float LIFETIME = 1f;
    private const float RISE = 100f;

    private static SCTManager s_Instance;

    private readonly List<KeyValuePair<Text, float>> m_Texts = new List<KeyValuePair<Text, float>>();

    public static SCTManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                GameObject go = new GameObject("[SCTManager]");
                DontDestroyOnLoad(go);
                s_Instance = go.AddComponent<SCTManager>();
            }
            return s_Instance;
        }
    }

    public void CombatText(Transform target, string text, int fontSize, Vector3 position, Color color, int sortingOrder)
    {
        if (target == null)
        {
            return;
        }
        GameObject go = new GameObject("CombatText", typeof(RectTransform));
        go.transform.SetParent(target, false);
        go.transform.localPosition = position;
        go.transform.SetAsLastSibling();
        Text label = go.AddComponent<Text>();
        label.text = text;
        label.fontSize = fontSize;
        label.color = color;
        label.raycastTarget = false;
        m_Texts.Add(new KeyValuePair<Text, float>(label, 0f));
    }

    private void Update()
    {
        for (int i = m_Texts.Count - 1; i >= 0; i--)
        {
            Text label = m_Texts[i].Key;
            if (label == null)
            {
                m_Texts.RemoveAt(i);
                continue;
            }
            float age = m_Texts[i].Value + Time.deltaTime;
            if (age >= LIFETIME)
            {
                m_Texts.RemoveAt(i);
                Destroy(label.gameObject);
                continue;
            }
            m_Texts[i] = new KeyValuePair<Text, float>(label, age);
            label.transform.localPosition += new Vector3(0f, RISE * Time.deltaTime / LIFETIME, 0f);
            Color c = label.color;
            c.a = 1f - age / LIFETIME;
            label.color = c;
        }
    }

    private void OnDestroy()
    {
        if (s_Instance == this)
        {
            s_Instance = null;
        }
    }
}
