// Stand-in for the Unity engine: Animator (parameters, played states and the events its clips would send).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unity's enum also has Int = 3, which is absent here.
    /// </summary>
    public enum AnimatorControllerParameterType { Float = 1, Bool = 4, Trigger = 9 }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
        public AnimatorControllerParameterType type { get; set; }
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public class RuntimeAnimatorController : Object
    {
        private AnimationClip[] clips;

        public RuntimeAnimatorController(string name, params AnimationClip[] clips)
        {
            this.name = name;
            this.clips = clips;
        }

        public AnimationClip[] animationClips { get { return clips; } }
    }

    public class Animator : Behaviour
    {
        [Serializable]
        internal class ClipEvent
        {
            public string key, method;
            public float delay;
            public bool unscaledTime;
        }

        private sealed class Pending
        {
            public Animator animator;
            public string method;
            public float due;
            public bool unscaledTime;
            public int frame;
        }

        private static readonly Dictionary<int, string> hashNames = new Dictionary<int, string>();
        private static readonly List<Pending> pending = new List<Pending>();

        [field: SerializeField] public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        [field: SerializeField] public float speed { get; set; } = 1f;
        [SerializeField] private List<ClipEvent> clipEvents = new List<ClipEvent>();
        [NonSerialized] private Dictionary<string, AnimatorControllerParameter> types;

        private Dictionary<string, AnimatorControllerParameter> Types { get { return types ?? (types = new Dictionary<string, AnimatorControllerParameter>()); } }

        // Every parameter set so far.
        public AnimatorControllerParameter[] parameters { get { return new List<AnimatorControllerParameter>(Types.Values).ToArray(); } }

        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name) h = (h ^ c) * 16777619;
            lock (hashNames) hashNames[(int)h] = name;
            return (int)h;
        }

        // Stand-in: the message `method` is sent `delay` seconds after SetBool(key, true), SetTrigger(key) or Play(key);
        // a key "!name" matches SetBool(name, false).
        public void AddClipEvent(string parameterOrState, string method, float delay = 0f, bool unscaledTime = false)
        {
            if (clipEvents == null) clipEvents = new List<ClipEvent>();
            clipEvents.Add(new ClipEvent { key = parameterOrState, method = method, delay = delay, unscaledTime = unscaledTime });
        }

        private void Set(string name, AnimatorControllerParameterType type)
        {
            if (!Types.ContainsKey(name)) Types[name] = new AnimatorControllerParameter { name = name, type = type };
        }

        /// <summary>
        /// The value only picks the clip-event key here and is not stored; Unity keeps it for
        /// GetBool and transitions.
        /// </summary>
        public void SetBool(string name, bool value)
        {
            Set(name, AnimatorControllerParameterType.Bool);
            Schedule(value ? name : "!" + name);
        }

        /// <summary>
        /// The value is dropped here; Unity stores it for GetFloat and for transitions.
        /// </summary>
        public void SetFloat(string name, float value) { Set(name, AnimatorControllerParameterType.Float); }

        public void SetTrigger(string name)
        {
            Set(name, AnimatorControllerParameterType.Trigger);
            Schedule(name);
        }

        /// <summary>
        /// Only registers the parameter here; Unity's ResetTrigger clears a trigger that is set but
        /// not yet consumed.
        /// </summary>
        public void ResetTrigger(string name) { Set(name, AnimatorControllerParameterType.Trigger); }

        public void Play(string stateName) { Play(stateName, -1, 0f); }

        /// <summary>
        /// Layer and normalizedTime are ignored and nothing plays here, so only matching clip
        /// events are queued; Unity starts the state on that layer at that point of its clip.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            Schedule(stateName);
        }

        public void Play(int stateNameHash) { Play(stateNameHash, -1, 0f); }

        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            string name;
            lock (hashNames)
                if (!hashNames.TryGetValue(stateNameHash, out name)) name = stateNameHash.ToString();
            Play(name, layer, normalizedTime);
        }

        private void Schedule(string key)
        {
            if (clipEvents == null) return;
            foreach (ClipEvent e in clipEvents)
                if (e.key == key)
                    pending.Add(new Pending
                    {
                        animator = this,
                        method = e.method,
                        unscaledTime = e.unscaledTime,
                        due = Now(e.unscaledTime) + e.delay,
                        frame = Time.frameCount
                    });
        }

        private static float Now(bool unscaledTime) { return unscaledTime ? Time.unscaledTime : Time.time; }

        // Sends the clip events that are due, never in the frame they were scheduled in; an event whose
        // animator is destroyed, disabled or inactive when it is due is dropped.
        internal static void UpdateEvents()
        {
            foreach (Pending p in pending.ToArray())
            {
                if (p.animator != null && (p.frame >= Time.frameCount || Now(p.unscaledTime) + 1e-4f < p.due)) continue;
                pending.Remove(p);
                if (p.animator != null && p.animator.isActiveAndEnabled) EngineHost.Send(p.animator.gameObject, p.method, null);
            }
        }
    }
}
