using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof(RawImage))]
public class SetRenderTexture : MonoBehaviour
{
    public Camera referenceCamera;
    private RawImage _rawImage;
    
    private DeviceOrientation orientation;
    private Vector2 screenResolution;

    public Camera MyCamera
    {
        get
        {
            if (referenceCamera == null)
            {
                Debug.Log("[SetRenderTexture] using main camera");
                // With no camera set, this falls back to Camera.main, and rendering then sends the
                // main camera into the texture.
                return Camera.main;
            }
            return referenceCamera;
        }
    }

    private RawImage MyRawImage
    {
        get
        {
            if (_rawImage == null)
            {
                _rawImage = GetComponent<RawImage>();
            }
            return _rawImage;
        }
    }
    /// <summary>
    /// Destroy this raw image/render texture and render texture script
    /// </summary>
    public void DestroyRenderTexture()
    {
        // The destroys are deferred to the end of the frame; the camera's target texture goes too.
        Destroy(MyCamera.targetTexture);
        Destroy(this);
        Destroy(MyRawImage);
    }

	/// <summary>
	/// Uses raw image or rtransform cast to raw image
	/// </summary>
    public static bool TrySetRenderTexture(RawImage image, Camera cam)
    {
        if (image == null || cam == null)
        {
            return false;
        }
        try
        {
            if (image.gameObject.GetComponent<SetRenderTexture>())
            {
                // Destroy is deferred, so during this frame the old component and the new one both
                // exist on the object.
                Destroy(image.gameObject.GetComponent<SetRenderTexture>());
            }
            AddScript(image, cam);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

	/// <summary>
	/// returns the script added to settings
	/// </summary>
	public static SetRenderTexture MakeSetRenderTexture(RawImage image, Camera cam)
	{
		if (image == null || cam == null)
		{
			return null;
		}

		try
		{
			if (image.gameObject.GetComponent<SetRenderTexture>())
				Destroy(image.gameObject.GetComponent<SetRenderTexture>());

			return AddScript(image, cam);
		}
		catch (Exception)
		{
			return null;
		}
	}

    private static SetRenderTexture AddScript(RawImage addToThis, Camera suppliedCamera = null)
    {
        SetRenderTexture _renderTextureLink = addToThis.gameObject.AddComponent<SetRenderTexture>();
        _renderTextureLink.referenceCamera = suppliedCamera;
        _renderTextureLink.Initialise();
        return _renderTextureLink;
    }

    void Initialise()
    {
        if (MyRawImage == null)
        {
            Debug.LogWarning("[RenderTextureLink] Cannot set render texture without a raw image component");
            return;
        }

        InitialiseRenderTexture();
    }

    void Update()
    {
        // The render texture is rebuilt at screen size whenever orientation or resolution changes.
        // Each rebuild makes a new RenderTexture and destroys the old one.
        if ((OrientationChanged() || ResolutionChanged()))
        {
            Destroy(MyCamera.targetTexture);
            InitialiseRenderTexture();
        }

    }

    private bool OrientationChanged()
    {
        return !(orientation == Input.deviceOrientation);
    }

    private bool ResolutionChanged()
    {
        return screenResolution.x != Screen.width || screenResolution.y != Screen.height;
    }

    void InitialiseRenderTexture()
    {
        // It is screen-sized with a 32-bit depth buffer, so the raw image shows the camera's full
        // view stretched across its rect.
        MyCamera.targetTexture = new RenderTexture(Screen.width, Screen.height, 32, RenderTextureFormat.Default);
        MyRawImage.texture = MyCamera.targetTexture;

        this.orientation = Input.deviceOrientation;
        this.screenResolution = new Vector2(Screen.width, Screen.height);
    }

}
