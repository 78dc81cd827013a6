// Stand-in for the outside text-effect components that src reads and sets on its Text objects: TextGradient (a top to
// bottom colour gradient), BetterOutline (an outline) and GradientColor (a two-colour gradient). They keep their
// colours; nothing is drawn here.
using UnityEngine;
using UnityEngine.EventSystems;

public class TextGradient : UIBehaviour
{
    public Color topColor = Color.white;
    public Color bottomColor = Color.black;
}

public class BetterOutline : UIBehaviour
{
    [SerializeField]
    private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);

    public Color effectColor
    {
        get { return m_EffectColor; }
        set { m_EffectColor = value; }
    }
}

public class GradientColor : UIBehaviour
{
    public Color firstColor = Color.white;
    public Color m_SecondColor = Color.black;
}
