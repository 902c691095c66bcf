/*
 * Inspector-configured front end for MakeUIParticle. MakeParticles checks the three references,
 * picks the HUD or main camera, and spawns UI particles at playFromPoint shifted by offsetY. It
 * keeps the returned handle so DestroyParticles can tear them down. The Delayed variants schedule
 * MakeParticles by name through Invoke.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayUIParticles : MonoBehaviour {

    public ParticleSystem particles;
    public RectTransform playFromPoint;
    public RectTransform applyRawImageTo;
   
    public float lifetime = 2;
    public int offsetY = 10;

    public bool useUICam = true;

    MakeUIParticle script;

    public void MakeParticlesDelayed(float delay) {

      

        if (particles == null || playFromPoint == null || applyRawImageTo == null)
        {
            Debug.LogWarning("Ui Particles OnAnim event is not set up correctly");
            return;
        }

        Invoke("MakeParticles", delay);

    }

    public void MakeParticlesDelayed(float delay, Color tintColor)
    {

        if(particles != null)
        {
            // The tint goes onto the first SpriteRenderer among the particles object's children
            // before the delay, so copies spawned from it carry that colour.
            var sr = particles.gameObject.GetComponentInChildren<SpriteRenderer>();

            sr.color = tintColor;
        }


        MakeParticlesDelayed(delay);
    }

    public void MakeParticles()
    {
        // Checked again because the fields may be cleared while the Invoke delay runs.
        if (particles == null || playFromPoint == null || applyRawImageTo == null)
        {
            Debug.LogWarning("Ui Particles OnAnim event is not set up correctly");
            return;
        }

        Camera cam = useUICam ? UI_HudCamLink.Cam : Camera.main;

        if (!MakeUIParticle.TrySetUIParticles(out script, cam, playFromPoint, particles, applyRawImageTo, lifetime, offsetY))
        {
            Debug.Log("make particles failed");
        }
        else
        {
        }

    }

    public void DestroyParticles()
	{
		if(script != null)
        	script.DestroyThis();
	}
}
