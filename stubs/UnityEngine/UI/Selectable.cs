// Part of the stand-in of the Unity engine: UnityEngine.UI.Selectable (interactable, also through the CanvasGroups above it).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        // A CanvasGroup above that is not interactable blocks it, up to a group that ignores its parents.
        public virtual bool IsInteractable()
        {
            if (!m_Interactable)
                return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled)
                        continue;
                    if (!g.interactable)
                        return false;
                    if (g.ignoreParentGroups)
                        return true;
                }
            }
            return true;
        }
    }
}
