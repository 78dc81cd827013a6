// Part of the stand-in of the Unity engine: UnityEngine.UI.Text (the string and its settings; sizes are estimates).
using System.Text.RegularExpressions;

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        static readonly Regex s_Tag = new Regex("<[^<>]*>");

        [SerializeField] string m_Text = "";
        [SerializeField] Font m_Font;
        [SerializeField] int m_FontSize = 14;
        [SerializeField] TextAnchor m_Alignment = TextAnchor.UpperLeft;

        // Unity keeps an empty string, never null.
        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }

        public Font font { get { return m_Font; } set { m_Font = value; } }

        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }

        public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; } }

        string[] Lines() { return s_Tag.Replace(m_Text, "").Split('\n'); }

        // A plain estimate: a Latin character half the font size wide, a CJK one the full size.
        public virtual float preferredWidth
        {
            get
            {
                float widest = 0f;
                foreach (string line in Lines())
                {
                    float w = 0f;
                    foreach (char ch in line)
                        w += ch >= 0x2E80 ? m_FontSize : m_FontSize * 0.5f;
                    widest = Mathf.Max(widest, w);
                }
                return widest;
            }
        }

        public virtual float preferredHeight { get { return Lines().Length * m_FontSize; } }
    }
}
