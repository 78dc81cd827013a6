// Part of the stand-in of the Unity engine: UnityEngine.UI.Image and RawImage (what they show is kept, not drawn).
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }

        public enum FillMethod { Horizontal = 0, Vertical = 1, Radial90 = 2, Radial180 = 3, Radial360 = 4 }

        [SerializeField] Sprite m_Sprite;
        [SerializeField] Type m_Type = Type.Simple;
        [SerializeField] FillMethod m_FillMethod = FillMethod.Radial360;
        [SerializeField] float m_FillAmount = 1f;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }

        public Type type { get { return m_Type; } set { m_Type = value; } }

        public FillMethod fillMethod { get { return m_FillMethod; } set { m_FillMethod = value; } }

        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;

        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
    }
}
