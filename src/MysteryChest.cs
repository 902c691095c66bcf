/*
 * Unity component that only holds public references to a chest's UI, animation, audio and particle
 * objects, with no logic of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

public class MysteryChest : MonoBehaviour
{
    public RectTransform anchorRect;
    public LocalizationLabel_Format chestLabel;

    public PlayUIParticles chestParticles;
    public Animator chestAnimator;
    public PlayAudioSourceOnEvent chestAudio;
    public GameObject chestButton;
    public ParticleSystem chestPS;
}
