// Stand-in for the Unity engine: editor/debug drawing (no-ops), WWW over local files, legacy GUIText.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }

    public class GUI
    {
        public static void Label(Rect position, string text)
        {
        }
    }

    public class WWW
    {
        readonly string m_Text;
        readonly string m_Error;

        public WWW(string url)
        {
            bool file = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase);
            string path = file ? url.Substring(7) : url;
            bool read = (file || !url.Contains("://")) && File.Exists(path);
            m_Text = read ? File.ReadAllText(path) : "";
            m_Error = read ? null : "Cannot open " + url;
        }

        public bool isDone { get { return true; } }
        public string text { get { return m_Text; } }
        public string error { get { return m_Error; } }
    }
}

namespace UnityEngine
{
    // The legacy GUI text component: a type only, nothing reaches it.
    public class GUIText : Behaviour
    {
    }
}

namespace UnityEngine.Serialization
{
    // Imported by src, which uses nothing in it.
}
