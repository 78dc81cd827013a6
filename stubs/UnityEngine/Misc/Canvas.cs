// Part of the stand-in of the Unity engine: Canvas and CanvasGroup (settings kept; nothing is drawn).
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        [SerializeField] RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
        Camera m_Camera;
        [SerializeField] bool m_OverrideSorting;
        [SerializeField] string m_SortingLayerName = "Default";
        [SerializeField] int m_SortingOrder;
        [SerializeField] float m_ReferencePixelsPerUnit = 100f;

        public RenderMode renderMode { get { return m_RenderMode; } set { m_RenderMode = value; } }

        public Camera worldCamera { get { return m_Camera; } set { m_Camera = value; } }

        public bool overrideSorting { get { return m_OverrideSorting; } set { m_OverrideSorting = value; } }

        public string sortingLayerName { get { return m_SortingLayerName; } set { m_SortingLayerName = value; } }

        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }

        public float referencePixelsPerUnit { get { return m_ReferencePixelsPerUnit; } set { m_ReferencePixelsPerUnit = value; } }

        // Layouts are not computed here, so there is nothing to bring up to date.
        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        [SerializeField] bool m_Interactable = true;
        [SerializeField] bool m_BlocksRaycasts = true;
        [SerializeField] bool m_IgnoreParentGroups;

        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }

        public bool ignoreParentGroups { get { return m_IgnoreParentGroups; } set { m_IgnoreParentGroups = value; } }
    }
}
