// Part of the stand-in of the Unity engine: SceneManager and Scene (a load clears the old scene; the host lays the new one).
using System;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal string m_Name;
        internal int m_Index;

        public string name { get { return m_Name; } }
        public bool IsValid() { return m_Name != null; }

        public static bool operator ==(Scene a, Scene b) { return a.m_Name == b.m_Name; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Name != b.m_Name; }
        public override bool Equals(object other) { return other is Scene s && s == this; }
        public override int GetHashCode() { return m_Name == null ? 0 : m_Name.GetHashCode(); }
    }

    public static class SceneManager
    {
        static Scene s_Active;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static void Reset()
        {
            s_Active = new Scene { m_Name = "Main", m_Index = 0 };
            sceneLoaded = null;
        }

        static SceneManager() { Reset(); }

        public static Scene GetActiveScene() { return s_Active; }

        public static void LoadScene(string sceneName) { LoadSceneAsync(sceneName); }

        public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadSceneAsync(sceneName, mode); }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

        // Completes on the next frame: the old scene's objects (not DontDestroyOnLoad) are destroyed, then the
        // host lays the new scene (EngineHost.LayScene), then sceneLoaded is raised.
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation();
            Engine.AddOperation(op, () =>
            {
                if (mode == LoadSceneMode.Single)
                    Engine.LoadScene(sceneName);
                s_Active = new Scene { m_Name = sceneName, m_Index = s_Active.m_Index + 1 };
                EngineHost.LayScene?.Invoke(sceneName);
                sceneLoaded?.Invoke(s_Active, mode);
            });
            return op;
        }
    }
}
