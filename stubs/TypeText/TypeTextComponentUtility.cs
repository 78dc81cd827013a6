// Stand-in for the TypeText asset: types a string into a UI Text one character at a time over game time (rich-text
// tags appear whole), through a component it adds to the Text's object; skipping shows the whole string at once.
// The callback runs when the whole string is shown, whether typed out or skipped.
using System;
using UnityEngine;
using UnityEngine.UI;

public static class TypeTextComponentUtility
{
    /// <summary>Types text into label, one character every speed seconds, then calls onComplete.</summary>
    public static void TypeText(Text label, string text, float speed, Action onComplete)
    {
        TypeTextComponent typer = label.GetComponent<TypeTextComponent>();
        if (typer == null)
        {
            typer = label.gameObject.AddComponent<TypeTextComponent>();
        }
        typer.Begin(label, text ?? string.Empty, speed, onComplete);
    }

    public static bool IsSkippable(Text label)
    {
        TypeTextComponent typer = label.GetComponent<TypeTextComponent>();
        return typer != null && typer.IsTyping;
    }

    public static void SkipTypeText(Text label)
    {
        TypeTextComponent typer = label.GetComponent<TypeTextComponent>();
        if (typer != null)
        {
            typer.Finish();
        }
    }
}

public class TypeTextComponent : MonoBehaviour
{
    private Text m_Label;
    private string m_Text = string.Empty;
    private float m_Speed;
    private float m_Elapsed;
    private int m_Shown;
    private Action m_OnComplete;

    public bool IsTyping { get; private set; }

    internal void Begin(Text label, string text, float speed, Action onComplete)
    {
        m_Label = label;
        m_Text = text;
        m_Speed = speed;
        m_Elapsed = 0f;
        m_Shown = 0;
        m_OnComplete = onComplete;
        IsTyping = true;
        m_Label.text = string.Empty;
        if (m_Speed <= 0f || m_Text.Length == 0)
        {
            Finish();
        }
    }

    internal void Finish()
    {
        if (!IsTyping)
        {
            return;
        }
        IsTyping = false;
        m_Shown = m_Text.Length;
        m_Label.text = m_Text;
        Action done = m_OnComplete;
        m_OnComplete = null;
        if (done != null)
        {
            done();
        }
    }

    private void Update()
    {
        if (!IsTyping)
        {
            return;
        }
        m_Elapsed += Time.deltaTime;
        int count = (int)(m_Elapsed / m_Speed);
        while (m_Shown < m_Text.Length && count > 0)
        {
            if (m_Text[m_Shown] == '<')
            {
                int close = m_Text.IndexOf('>', m_Shown);
                m_Shown = close < 0 ? m_Shown + 1 : close + 1;
            }
            else
            {
                m_Shown++;
            }
            count--;
        }
        m_Elapsed -= ((int)(m_Elapsed / m_Speed) - count) * m_Speed;
        if (m_Shown >= m_Text.Length)
        {
            Finish();
            return;
        }
        m_Label.text = m_Text.Substring(0, m_Shown);
    }
}
