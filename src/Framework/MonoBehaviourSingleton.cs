/*
 * Gives each manager type one shared instance: Instance finds or creates it, Awake registers the
 * first one and drops duplicates, and OnDestroy unregisters it.
 */
using UnityEngine;

namespace ElneRo
{
    /// <summary>
    /// Singleton base of the game's managers: Instance finds the one in the scene or creates its GameObject,
    /// which is kept across scene loads.
    /// </summary>
    public class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T m_Instance;

        public static T Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    // Searched lazily on first access; if none exists in the scene, a new
                    // GameObject named after the type is created to hold it.
                    m_Instance = FindObjectOfType<T>();
                    if (m_Instance == null)
                    {
                        GameObject go = new GameObject(typeof(T).Name);
                        m_Instance = go.AddComponent<T>();
                    }
                }
                return m_Instance;
            }
        }

        private void Awake()
        {
            if (m_Instance != null && m_Instance != this)
            {
                // Only the duplicate component is destroyed, not its GameObject, and its OnAwake
                // is never called.
                Destroy(this);
                return;
            }
            m_Instance = this as T;
            // DontDestroyOnLoad applies only to root objects, so a singleton nested under a parent
            // stays bound to its scene.
            if (transform.parent == null)
            {
                DontDestroyOnLoad(gameObject);
            }
            OnAwake();
        }

        protected virtual void OnAwake()
        {
        }

        protected virtual void OnDestroy()
        {
            // Only the registered instance clears the reference, so a destroyed duplicate can't
            // unset it; the next Instance call finds or creates one again.
            if (m_Instance == this)
            {
                m_Instance = null;
            }
        }
    }
}
