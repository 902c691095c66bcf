/*
 * Reskins a coral by its coralType using the UpdateSceneForPlayer singleton, and fades it in or
 * out. Enabling registers it and applies the current sprite, shatter sprites and hit particles;
 * disabling deregisters it. Only one fade runs at a time.
 */
using System.Collections;
using UnityEngine;

public class CoralSpriteOverride : MonoBehaviour
{
    /// <summary>
    /// Set this value to determine if it's soft coral or hard coral.
    /// </summary>
    [SerializeField]
    private CoralType coralType;

    private Coroutine fadeout;

    /// <summary>
    /// UpdateSceneForPlayer.Instance must already exist when this is enabled; only OnDisable checks
    /// it for null.
    /// </summary>
    private void OnEnable()
    {
        UpdateSceneForPlayer.Instance.CoralRegister(this);
        UpdateDisplay();
    }
    private void OnDisable()
    {
        if (UpdateSceneForPlayer.Instance != null)
        {
            UpdateSceneForPlayer.Instance.CoralDeRegister(this);
        }
    }

    /// <summary>
    /// Stops any running fade first so that two fades never compete over the alpha; the new fade
    /// starts from the current alpha.
    /// </summary>
    public void Fadedisplay(bool toVisible, float duration)
    {
        if (fadeout != null)
        {
            StopCoroutine(fadeout);
        }
        fadeout = StartCoroutine(FadeRoutine(toVisible, duration));
    }

    IEnumerator FadeRoutine(bool toVisible, float duration)
    {
        SpriteRenderer _renderer = GetComponent<SpriteRenderer>();

        if (_renderer != null)
        {
            Color baseColor = _renderer.color;
            float startAlpha = baseColor.a;
            float targetAlpha = toVisible ? 1 : 0;
            float counter = 0;

            while (counter < duration)
            {
                // Example: fading alpha from 1 to 0 over 0.5 s gives 0.5 at 0.25 s.
                baseColor.a = Mathf.Lerp(startAlpha, targetAlpha, counter / duration);
                _renderer.color = baseColor;

                yield return null;
                counter += Time.deltaTime;
            }

            // The loop exits before counter reaches duration, so the exact target is set here; a
            // duration of 0 or less jumps straight to it.
            baseColor.a = targetAlpha;
            _renderer.color = baseColor;
        }

        fadeout = null;
    }

    public void UpdateDisplay()
    {
        // Nothing changes when no sprite exists for this type, and the shatter sprites and
        // particles are replaced only when their own lookups return something.
        Sprite newSprite = UpdateSceneForPlayer.Instance.GetCoralSprite(coralType);

        if (newSprite != null)
        {
            SpriteRenderer _renderer = GetComponent<SpriteRenderer>();

            if (_renderer != null)
            {
                _renderer.sprite = newSprite;
            }

            SpriteShatter shatter = GetComponent<SpriteShatter>();

            if (shatter != null)
            {
                Sprite[] newExplodeSprite = UpdateSceneForPlayer.Instance.GetCoralExplodeSprites(coralType);

                if (newExplodeSprite != null)
                {
                    shatter.explodedSprites = newExplodeSprite;
                }
            }

            KillPlayerOnCollide killPlayer = GetComponent<KillPlayerOnCollide>();

            if (killPlayer != null)
            {
                GameObject explodeParticle = UpdateSceneForPlayer.Instance.GetCoralExplodeParticle(coralType);

                if (explodeParticle != null)
                {
                    killPlayer.onHitParticles = explodeParticle;
                }
            }
        }
    }
}
