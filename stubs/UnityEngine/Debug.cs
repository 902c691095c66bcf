// Stand-in for the Unity engine: Debug (one line per message on standard output).
namespace UnityEngine
{
    public class Debug
    {
        static string Text(object message)
        {
            if (message is Object o && !o) return "null";
            return message == null ? "Null" : message.ToString();
        }

        public static void Log(object message) { EngineHost.Print(Text(message)); }

        public static void LogWarning(object message) { EngineHost.Print("WARNING: " + Text(message)); }

        public static void LogError(object message) { EngineHost.Print("ERROR: " + Text(message)); }

        /// <summary>
        /// The context is ignored here. Unity links the logged message to that object in the
        /// editor.
        /// </summary>
        public static void LogError(object message, Object context) { LogError(message); }

        public static void DrawLine(Vector3 start, Vector3 end) { }

        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }
}
