// Stand-in for the Unity engine: audio sources, clips and mixer objects (no sound; a clip plays for its length).
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        private AudioClip() { }

        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    // Plays in unscaled time: isPlaying from Play until the clip's length (over |pitch|) has passed, or until Stop if looping.
    public class AudioSource : Behaviour
    {
        [field: SerializeField] public AudioClip clip { get; set; }
        [field: SerializeField] public float volume { get; set; } = 1f;
        [field: SerializeField] public float pitch { get; set; } = 1f;
        [field: SerializeField] public bool loop { get; set; }
        [field: SerializeField] public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        [NonSerialized] private bool playing;
        [NonSerialized] private float startTime, offset;

        private float Position { get { return offset + Mathf.Max(0f, Time.unscaledTime - startTime) * Mathf.Abs(pitch); } }

        public bool isPlaying { get { return playing && clip != null && (loop || pitch == 0f || Position < clip.length); } }

        public float time
        {
            get
            {
                if (!isPlaying) return 0f;
                return loop && clip.length > 0f ? Position % clip.length : Position;
            }
            set
            {
                offset = value;
                startTime = Mathf.Max(startTime, Time.unscaledTime);
            }
        }

        public void Play() { PlayDelayed(0f); }

        public void PlayDelayed(float delay)
        {
            playing = true;
            offset = 0f;
            startTime = Time.unscaledTime + delay;
        }

        /// <summary>
        /// This plays nothing and changes no state in this stub. Unity plays the clip once through
        /// this source, alongside its own clip.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }

        public void Stop() { playing = false; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }

    public class AudioMixerSnapshot : Object
    {
        /// <summary>
        /// This does nothing here. Unity blends the mixer to this snapshot over timeToReach
        /// seconds.
        /// </summary>
        public void TransitionTo(float timeToReach) { }
    }
}
