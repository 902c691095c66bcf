/*
 * Lets a tester start the warning and focus particle systems with keys 1 and 2, and OnGUI draws
 * labels explaining these keys.
 */
using UnityEngine;

public class particle_Trigger : MonoBehaviour
{
    public ParticleSystem warning_particles;
    public ParticleSystem focus_particles;

    void Update()
    {
        // The isPlaying checks mean a second press during playback does not restart the effect.
        if (Input.GetKeyDown(KeyCode.Alpha1) && !warning_particles.isPlaying)
        {
            warning_particles.Play();
        }
        if (Input.GetKeyDown(KeyCode.Alpha2) && !focus_particles.isPlaying)
        {
            focus_particles.Play();
        }
    }

    //Show to the user what to do
    void OnGUI()
    {
        GUI.Label(new Rect(50, 50, 400, 50), "Pressing the following keys triggers the particle effects:");
        GUI.Label(new Rect(50, 75, 200, 50), "Key 1 - Warning particles");
        GUI.Label(new Rect(50, 100, 200, 50), "Key 2 - Focus particles");
    }
}
