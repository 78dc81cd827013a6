// Part of the stand-in of the Unity engine: Input, KeyCode, Screen, QualitySettings. The host has no screen or keys: touches
// come through EngineHost.Click, and the mouse is the one the host sets (EngineHost.MouseDown/MouseMove/MouseUp).
namespace UnityEngine
{
    public enum KeyCode { None = 0, A = 97, D = 100, F1 = 282 }

    public static class Input
    {
        static Vector3 s_MousePosition;
        static int s_DownFrame = -1;
        static int s_UpFrame = -1;

        internal static void Reset()
        {
            s_MousePosition = Vector3.zero;
            s_DownFrame = -1;
            s_UpFrame = -1;
        }

        // The host's mouse at a screen point; a press or release is seen in the next frame only, as Unity's are.
        internal static void SetMouse(Vector3 position, bool down, bool up)
        {
            s_MousePosition = position;
            if (down)
                s_DownFrame = Time.frameCount;
            if (up)
                s_UpFrame = Time.frameCount;
        }

        public static Vector3 mousePosition { get { return s_MousePosition; } }

        public static bool GetMouseButtonDown(int button) { return button == 0 && s_DownFrame == Time.frameCount; }

        public static bool GetMouseButtonUp(int button) { return button == 0 && s_UpFrame == Time.frameCount; }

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
