/*
 * Swaps this object's Button base sprite and its sprite-swap state set once at Awake, choosing
 * between two inspector-assigned groups by runtime platform.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// RequireComponent keeps a Button on this object, so the GetComponent lookup in SetButton finds
/// one.
/// </summary>
[RequireComponent(typeof(Button))]
public class PlatformButtonSprites : MonoBehaviour
{
    [Header("Android")]
    public Sprite androidBaseSprite;
    public SpriteState androidState;
    [Header("iOS")]
    public Sprite iOSBaseSprite;
    public SpriteState iOSState;

    void Awake()
    {
        // iPhone players get the iOS sprites; every other platform gets the Android ones.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            SetButton(iOSBaseSprite, iOSState);
        }
        else
        {
            SetButton(androidBaseSprite, androidState);
        }
    }

    void SetButton(Sprite image, SpriteState state)
    {
        var button = GetComponent<Button>();
        button.image.sprite = image;
        button.spriteState = state;
    }
}
