// Stand-in support: the hidden persistent object that runs the outside-library stand-ins' work each frame
// (GoKit tweens, the billing and ads answers).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Runs the stand-ins' work from one hidden persistent object: every frame, each tween-like update until it
    // reports done, then the services' answers, one step per frame.
    internal sealed class StandInFrames : MonoBehaviour
    {
        static StandInFrames driver;
        static readonly List<Func<bool>> updates = new List<Func<bool>>();
        static readonly Queue<Action> steps = new Queue<Action>();

        internal static void Later(params Action[] actions)
        {
            EnsureDriver();
            foreach (Action action in actions)
            {
                steps.Enqueue(action);
            }
        }

        internal static void EveryFrame(Func<bool> update)
        {
            EnsureDriver();
            updates.Add(update);
        }

        static void EnsureDriver()
        {
            if (driver == null)
            {
                GameObject go = new GameObject("Stand-ins");
                Object.DontDestroyOnLoad(go);
                driver = go.AddComponent<StandInFrames>();
            }
        }

        void Update()
        {
            foreach (Func<bool> update in updates.ToArray())
            {
                if (update())
                {
                    updates.Remove(update);
                }
            }
            if (steps.Count > 0)
            {
                steps.Dequeue()();
            }
        }
    }
}
