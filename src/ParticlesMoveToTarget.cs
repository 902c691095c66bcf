/*
 * Pulls the live particles of a ParticleSystem toward a fixed point or toward a followed
 * Transform. Each static Try method adds a new instance of this component to the system's object
 * and starts a per-frame coroutine. That coroutine reads the particles into a buffer, moves each
 * one, and writes them back. The fixed-point loop ends once the system stops playing; the
 * Transform loop runs until the component stops.
 */
using UnityEngine;
using System.Collections;

public class ParticlesMoveToTarget : MonoBehaviour
{
    ParticleSystem _particles;

    /// <summary>
    /// GetParticles fills this buffer, so at most 1000 particles are read and moved per frame.
    /// </summary>
    ParticleSystem.Particle[] particles = new ParticleSystem.Particle[1000];

    private ParticleSystem MyParticles
    {
        get
        {
            if (_particles == null)
            {
                _particles = GetComponent<ParticleSystem>();
            }
            return _particles;
        }
    }

    public static bool TryMoveParticlesToTarget(ParticleSystem system, Vector3 position, float speed)
    {
        if (system == null)
        {
            Debug.LogWarning("Need valid particle systemto move particles to target");
            return false;
        }

        // Each call adds another component, so repeated calls on one system run several coroutines
        // that move the same particles.
        var add = system.gameObject.AddComponent<ParticlesMoveToTarget>();
        add.StartCoroutine(add.MoveParticlesToTarget(position, speed));
        return true;
    }
    public static bool TryMoveParticlesToTarget(ParticleSystem system, Transform position, float speed)
    {
        if (system == null || position == null)
        {
            Debug.LogWarning("Need valid particle systemto move particles to target");
            return false;
        }

        var add = system.gameObject.AddComponent<ParticlesMoveToTarget>();
        add.StartCoroutine(add.MoveParticlesToTarget(position, speed));
        return true;
    }

    private IEnumerator MoveParticlesToTarget(Vector3 target, float moveSpeed)
    {
        while (MyParticles.isPlaying)
        {
            MoveAllToTarget(MyParticles, target, moveSpeed);
            yield return null;
        }
    }

    private IEnumerator MoveParticlesToTarget(Transform target, float moveSpeed)
    {
        while (true)
        {
            MoveAllToTarget(MyParticles, target.position, moveSpeed);
            yield return null;
        }
    }

    private void MoveAllToTarget(ParticleSystem system, Vector3 target, float moveSpeed, float adjustSpeed = 0.1f)
    {
        int count = system.GetParticles(particles);

        for (int i = 0; i < count; i++)
        {
            // p is a copy of the struct, so writes go through particles[i].
            var p = particles[i];
            var dist = Vector3.Distance(particles[i].position, target);
            // Within 0.01 units the velocity is zeroed. Farther out, the particle's own velocity
            // still applies on top of the lerp.
            if (dist > 0.01f)
            {
                Debug.DrawLine(p.position, target, Color.yellow);
                // Each frame this closes deltaTime*speed of the remaining gap. For example, speed
                // 5 at 60 fps moves about 8% of the distance per frame, so particles slow as they
                // near the target.
                particles[i].position = Vector3.Lerp(p.position, target, Time.deltaTime * moveSpeed);
            }
            else
            {
                particles[i].velocity = Vector3.zero;
            }
        }
        system.SetParticles(particles, count);
    }

}
