/*
 * Shows PointsRecorder's star count in a Text, playing a sound and, if animateOnUpdate is set, an
 * animation trigger when an update event arrives. On Awake it caches its Text, Animator and
 * AudioSource, writes the current count without effects, and subscribes to StarsUpdated. OnDestroy
 * unsubscribes. If a required component is missing, it destroys its GameObject immediately.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(AudioSource))]
public class StarDisplay : MonoBehaviour {
    public bool animateOnUpdate = false;

    Text m_myText;
    Animator m_anim;
    AudioSource m_audio;
    int m_recordedStars = -1;


    void Awake() {
        // The cached fields are null on a fresh Awake, so SetUp runs. The else branch only
        // re-syncs the count when everything is already cached.
        if (!IsSetUp()) {
            SetUp();
        }
        else {
            CheckScore();
        }
    }

    void CheckScore() {
        if (m_recordedStars != PointsRecorder.Instance.Stars) {
            SetScore(PointsRecorder.Instance.Stars, false);
        }
    }

    bool IsSetUp() {
        return m_anim != null && m_myText != null && m_audio != null;
    }

    void SetUp() {
        if (GetComponent<Text>() && GetComponent<Animator>() && GetComponent<AudioSource>()) {
            m_anim = GetComponent<Animator>();
            m_myText = GetComponent<Text>();
            m_audio = GetComponent<AudioSource>();
            SetScore(PointsRecorder.Instance.Stars, false);

            // OnDestroy unsubscribes, so the recorder lets go of this handler with the object.
            PointsRecorder.Instance.StarsUpdated += UpdateStars;
        }
        else {
            Debug.LogError("ERROR: This object has not been set up correctly!? ensure an animator and text component are attached.");
            DestroyImmediate(gameObject);
        }
    }

    void OnDestroy() {
        // Skips the unsubscribe when the recorder is already gone.
        if (PointsRecorder.Instance != null) {
            PointsRecorder.Instance.StarsUpdated -= UpdateStars;
        }
    }

    void UpdateStars(int starsToDisplay) {
        SetScore(starsToDisplay, true);
    }

    void SetScore(int starsToDisplay, bool newScore) {
        m_recordedStars = starsToDisplay;
        m_myText.text = m_recordedStars.ToString();
        // Only the StarsUpdated path passes true. The initial sync is silent.
        if (newScore) {
            m_audio.Play();
            if (animateOnUpdate) {
                m_anim.SetTrigger("NewScore");
            }
        }
    }
}
