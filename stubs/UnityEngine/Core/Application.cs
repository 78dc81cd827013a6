// Part of the stand-in of the Unity engine: Application (a desktop player; data kept in the folder EngineHost.Reset names).
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public static class Application
    {
        internal static string s_DataPath = Path.Combine(Path.GetTempPath(), "unity-standin");

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }

        internal static void Reset(string dataPath)
        {
            s_DataPath = dataPath;
            Directory.CreateDirectory(dataPath);
            logMessageReceived = null;
            targetFrameRate = -1;
            isQuitting = false;
        }

        /// <summary>
        /// Always LinuxPlayer here, unlike Unity, which reports the platform actually running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

        public static string persistentDataPath { get { return s_DataPath; } }

        public static string temporaryCachePath
        {
            get
            {
                string p = Path.Combine(s_DataPath, "Cache");
                Directory.CreateDirectory(p);
                return p;
            }
        }

        /// <summary>
        /// Here the same folder as persistentDataPath; Unity gives the game's own data folder.
        /// </summary>
        public static string dataPath { get { return s_DataPath; } }

        public static string streamingAssetsPath { get { return Path.Combine(EngineHost.ResourcesPath, "StreamingAssets"); } }

        public static int targetFrameRate { get; set; } = -1;

        internal static bool isQuitting;

        // No browser here: the address is printed.
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }

        /// <summary>
        /// Only prints and flags isQuitting; Unity's player would close.
        /// </summary>
        public static void Quit()
        {
            Console.WriteLine("Application.Quit");
            isQuitting = true;
        }
    }
}
