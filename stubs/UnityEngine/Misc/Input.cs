// Part of the stand-in of the Unity engine: Input, KeyCode, Screen, QualitySettings. The host has no screen, keys or mouse:
// touches come through EngineHost.Click, so no key or button is ever down here.
namespace UnityEngine
{
    public enum KeyCode { None = 0, A = 97, D = 100, F1 = 282 }

    public static class Input
    {
        public static Vector3 mousePosition { get { return Vector3.zero; } }

        public static bool GetMouseButtonDown(int button) { return false; }

        public static bool GetMouseButtonUp(int button) { return false; }

        public static bool GetKeyDown(KeyCode key) { return false; }

        public static bool GetKeyUp(KeyCode key) { return false; }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    // A fixed 1920x1080 screen, the size the game's canvases are laid out for.
    public static class Screen
    {
        public static int width { get { return 1920; } }

        public static int height { get { return 1080; } }

        public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }
}
