// Part of the stand-in of the Unity engine: the UnityEngine.UI layout components (their settings only: no layout is done).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
        public virtual void CalculateLayoutInputHorizontal() { }

        public virtual void CalculateLayoutInputVertical() { }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup { }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class LayoutElement : UIBehaviour
    {
        [SerializeField] float m_PreferredWidth = -1f;

        public virtual float preferredWidth { get { return m_PreferredWidth; } set { m_PreferredWidth = value; } }
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public virtual void SetLayoutVertical() { }
    }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// Empty in this stub, where Unity recalculates and applies the layout under layoutRoot at
        /// once; here no size or position changes.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }

    public class Mask : UIBehaviour { }

    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize = 0, ScaleWithScreenSize = 1, ConstantPhysicalSize = 2 }

        public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2 }

        [SerializeField] ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;
        [SerializeField] Vector2 m_ReferenceResolution = new Vector2(800f, 600f);
        [SerializeField] ScreenMatchMode m_ScreenMatchMode = ScreenMatchMode.MatchWidthOrHeight;

        public ScaleMode uiScaleMode { get { return m_UiScaleMode; } set { m_UiScaleMode = value; } }

        public Vector2 referenceResolution { get { return m_ReferenceResolution; } set { m_ReferenceResolution = value; } }

        public ScreenMatchMode screenMatchMode { get { return m_ScreenMatchMode; } set { m_ScreenMatchMode = value; } }
    }
}
