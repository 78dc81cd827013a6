// Part of the stand-in of the Unity engine: UnityEngine.UI.Graphic and MaskableGraphic (values kept, nothing drawn).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] Material m_Material;
        [SerializeField] bool m_RaycastTarget = true;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }

        public virtual Material material { get { return m_Material; } set { m_Material = value; } }

        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }

        // Sizes come from the art, and there is none: the size stays as it is.
        public virtual void SetNativeSize() { }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
