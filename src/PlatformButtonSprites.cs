using UnityEngine;
using UnityEngine.UI;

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
        // Only the Android sprites are ever applied; the iOS fields are read by nothing here.
        SetButton(androidBaseSprite, androidState);
    }

    void SetButton(Sprite image, SpriteState state)
    {
        // RequireComponent guarantees a Button exists on this object.
        var button = GetComponent<Button>();
        button.image.sprite = image;
        button.spriteState = state;
    }
}
