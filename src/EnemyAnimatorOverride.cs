/*
 * Keeps an enemy's Animator controller in step with the one UpdateSceneForPlayer supplies for its
 * enemyType, and plays attack and jump sounds when called. It registers in Awake and deregisters
 * on destroy, so UpdateDisplay can be called on it again later.
 */
using UnityEngine;

public class EnemyAnimatorOverride : MonoBehaviour {

	[SerializeField]
	EnemyType enemyType;

    [Header("Enemy Anim SFX")]
    public AudioSource sfxSource, sfxSourceTwo, sfxSourceThree;
    public AudioClip crabAttack, crabJump, boulderAttack, bladeAttack;
    bool playedBoulder, playedBlade, playedCrabJump;

    void Awake() {
		UpdateSceneForPlayer.Instance.EnemyRegister(this);
		UpdateDisplay();
	}

	void OnDestroy() {
		// The null check lets the enemy be destroyed when no UpdateSceneForPlayer instance exists.
		if (UpdateSceneForPlayer.Instance != null) {
			UpdateSceneForPlayer.Instance.EnemyDeRegister(this);
		}
	}

	public void UpdateDisplay() { // updates Enemies appearance based ON the parent which is a UpdateSceneForPlayer bound gameobject
		var asset = UpdateSceneForPlayer.Instance.GetEnemyAnimator(enemyType);
		// A null asset or a missing Animator leaves the current controller in place.
		if (asset != null) {
			var anim = GetComponent<Animator>();
			if (anim != null) {
				anim.runtimeAnimatorController = asset;
			}
		}
	}

    public void ANIMEVENT_CrabAttack()
    {
        sfxSource.PlayOneShot(crabAttack);
    }
    public void ANIMEVENT_BoulderAttack()
    {
        // The boulder, blade and crab-jump sounds play at most once per enemy; the crab attack
        // plays on every call.
        if (!playedBoulder) { sfxSource.PlayOneShot(boulderAttack); playedBoulder = true; }
    }
    public void ANIMEVENT_BladeAttack()
    {
        if (!playedBlade) { sfxSource.PlayOneShot(bladeAttack); playedBlade = true; }
    }
    public void ANIMEVENT_CrabJump()
    {
        if (!playedCrabJump && sfxSourceThree != null) { sfxSourceThree.PlayOneShot(crabJump); playedCrabJump = true; }
    }
}
