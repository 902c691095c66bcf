// Stand-in for the Unity engine: engine enums.
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        Space = 32,
        Alpha1 = 49,
        Alpha2 = 50,
        A = 97,
        C = 99,
        D = 100,
        H = 104,
        P = 112,
        RightArrow = 275,
        LeftArrow = 276
    }

    public enum FilterMode { Point }

    public enum ForceMode2D { Force, Impulse }

    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        IPhonePlayer = 8,
        Android = 11
    }

    public enum TextAnchor { UpperLeft, UpperCenter, MiddleLeft = 3 }

    public enum TextureFormat { RGB24 = 3 }

    public enum RenderTextureFormat { Default = 7 }

    public enum DeviceOrientation { Unknown, Portrait }
}
