// Stand-in for the Unity engine: Application, AsyncOperation, Screen and SystemInfo (fixed device values).
using System;
using System.IO;

namespace UnityEngine
{
    public class Application
    {
        public static string persistentDataPath { get { return EngineHost.DataPath; } }

        public static string temporaryCachePath { get { return Path.Combine(EngineHost.DataPath ?? "", "cache"); } }

        public static string dataPath { get { return Path.Combine(AppContext.BaseDirectory, "Data"); } }

        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }

        /// <summary>
        /// Fixed values here, whatever the machine or build: identifier, isPlaying and platform.
        /// </summary>
        public static string identifier { get { return "com.example.game"; } }

        public static bool isPlaying { get { return true; } }

        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        public static int targetFrameRate { get; set; } = -1;

        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            EngineHost.QuitRequested = true;
        }

        /// <summary>
        /// Loads no scene here; Unity loads the level at that build index.
        /// </summary>
        public static AsyncOperation LoadLevelAsync(int index) { return new AsyncOperation(); }
    }

    public class AsyncOperation : YieldInstruction
    {
    }

    public class Screen
    {
        public static int width { get { return 1080; } }

        public static int height { get { return 1920; } }

        public static float dpi { get { return 0f; } }
    }

    public class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return "00000000-0000-0000-0000-000000000001"; } }
    }
}
