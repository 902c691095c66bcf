// Stand-in for the Unity engine: Input (touches and keys set by the host for one frame).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began }

    public struct Touch
    {
        public Vector2 position { get; set; }

        public TouchPhase phase { get; set; }
    }

    public class Input
    {
        internal static readonly List<Touch> taps = new List<Touch>();
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

        public static Touch[] touches { get { return taps.ToArray(); } }

        public static bool GetKey(KeyCode key) { return keys.Contains(key); }

        /// <summary>
        /// Uses the same test as GetKey, unlike Unity, where GetKeyDown is true only in the frame
        /// the key goes down.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }

        public static bool GetMouseButton(int button) { return false; }

        public static Vector3 mousePosition { get { return Vector3.zero; } }

        public static DeviceOrientation deviceOrientation { get { return DeviceOrientation.Portrait; } }

        public static bool simulateMouseWithTouches { get; set; } = true;
    }
}
