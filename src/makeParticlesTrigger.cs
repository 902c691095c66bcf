/*
 * At Start, schedules one particle burst, timed from the distance to the TriggerSpawners collider
 * divided by the current scroll speed, less the particle duration.
 */
using UnityEngine;

public class makeParticlesTrigger : MonoBehaviour {

    public ParticleSystem particlePrefab;
    public Transform particleFirePos;

    Vector3 firePos;

	// Use this for initialization
	void Start () {
		
        if (particlePrefab != null)
        {
            SetupParticles();
        }
	}

    void SetupParticles()
    {

        GameObject SpawnArea = (GameObject.FindGameObjectWithTag("TriggerSpawners"));

        Vector3 shooterClosestPoint = SpawnArea.GetComponent<Collider>().ClosestPointOnBounds(transform.position);
        Vector3 enemyClosestPoint = GetComponent<Collider>().ClosestPointOnBounds(shooterClosestPoint);
        float distance = (enemyClosestPoint - shooterClosestPoint).magnitude;

        // Example: 6 units apart at speed 3 takes 2 s; subtracting a 0.5 s particle duration gives
        // a 1.5 s delay.
        float distanceTime = distance / ScrollManager.Instance.SpeedCurrent;

        float particleDelay = distanceTime - particlePrefab.main.duration;

        firePos = particleFirePos != null ? particleFirePos.position : transform.position;
        // The fire position is moved down by that same distance.
        firePos += Vector3.down * distance;

        Invoke("ShootParticles", particleDelay);


    }

    void ShootParticles()
    {
        ParticleSystem particles = Instantiate(particlePrefab, firePos, particlePrefab.transform.rotation);
    }
}
