using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class MakeUIParticle : MonoBehaviour
{
	private const float instantiateDepth = 10f;

	private ParticleSystem _myParticles;
	private SetRenderTexture _myRawImage;

	/// <summary>
	/// Destroys the particles, render texture, and this ui particle game object
	/// </summary>
	public void DestroyThis()
	{
		_myRawImage.DestroyRenderTexture();
		if (_myParticles != null)
			Destroy(_myParticles.gameObject);
		Destroy(gameObject);
	}

	/// <summary>
	/// Tries the set ui particles.
	/// </summary>
	/// <param name="script">Returns the script which controls the particles</param>
	/// <param name="refCam">Takes a reference of Ui camera</param>
	/// <param name="targetStartPoint">The ui element source to make particle from</param>
	/// <param name="systemPrefab">A reference to the prefab of the particles to make</param>
	/// <param name="imageRect">Will create a raw image if it does not exist on this rtransform and will set 
	/// the render texture to the raw image uv rect</param>
	/// <param name="destroyAfterTime">If time != 0, particles will delete after this amount of time</param>
	public static bool TrySetUIParticles(out MakeUIParticle script, Camera refCam, RectTransform targetStartPoint,
		                                    ParticleSystem systemPrefab, RectTransform imageRect, float destroyAfterTime = 0, int offsetY = 0)
	{
		// offsetY is added in screen pixels after projection, so positive values move the burst up
		// the screen.
		Vector2 screenSpace = RectTransformUtility.WorldToScreenPoint(refCam, targetStartPoint.transform.position);
		screenSpace.y += offsetY;
		return TrySetUIParticles(out script, screenSpace, systemPrefab, imageRect, destroyAfterTime);
	}

    public static bool TrySetUIParticles(out MakeUIParticle script, Vector2 screenSpace,
                                           ParticleSystem systemPrefab, RectTransform imageRect, float destroyAfterTime = 0)
    {
        if (systemPrefab == null || imageRect == null)
        {
            Debug.LogWarning("UI particles not set");
            script = null;
            return false;
        }

        // An existing SetRenderTexture counts as a conflict: it is torn down and the call fails,
        // so a second call on the same image only clears the first and never stacks cameras.
        if (imageRect.GetComponent<SetRenderTexture>())
        {
            imageRect.GetComponent<SetRenderTexture>().DestroyRenderTexture();

            Debug.LogWarning("UI particles not set");
            script = null;
            return false;
        }

        // NameToLayer gives a layer index and not a mask, and MakeCamera turns it into a bit mask
        // with a shift. Without a "UIParticles" layer it returns -1 and the shift yields an
        // unintended mask.
        var cam = MakeCamera((LayerMask)LayerMask.NameToLayer("UIParticles"));

        script = cam.gameObject.AddComponent<MakeUIParticle>();
        var rawImage = MakeRawImage(imageRect);
        script._myRawImage = SetRenderTexture.MakeSetRenderTexture(rawImage, cam);
        // The particles are spawned by a coroutine on the new camera object, so _myParticles stays
        // null for two frames. A DestroyThis in that window destroys the camera before they spawn.
        script.StartCoroutine(script.WaitAndMakeParticles(screenSpace, systemPrefab, cam));

        // Zero means the particles never expire by themselves, so the caller must call
        // DestroyThis.
        if (destroyAfterTime != 0)
            script.Invoke("DestroyThis", destroyAfterTime);

        return true;
    }

    private IEnumerator WaitAndMakeParticles(Vector2 screenSpace, ParticleSystem systemPrefab, Camera referenceCam)
    {
        // Waits two frames before spawning, after the camera and render texture have been set up.
        yield return null;
        yield return null;
        _myParticles = MakeParticles(screenSpace, systemPrefab, referenceCam);
        yield return null;
    }

    private static Camera MakeCamera(float size, LayerMask cullMask)
    {
        return MakeCamera(Vector3.zero, size, cullMask);
    }

    private static RawImage MakeRawImage(RectTransform rect)
    {
        if (rect.GetComponent<RawImage>())
            return rect.GetComponent<RawImage>();

        return rect.gameObject.AddComponent<RawImage>();
    }

    private static Camera MakeCamera(Vector3 position, float size, LayerMask cullMask)
    {
        var cam = new GameObject("UiParticleCam").AddComponent<Camera>();
        cam.CopyFrom(Camera.main);
        return cam;
    }

    private static Camera MakeCamera(LayerMask cullMask)
    {
        var cam = new GameObject("UiParticleCam").AddComponent<Camera>();
        cam.transform.position = Camera.main.transform.position;
        cam.orthographic = true;
        cam.orthographicSize = Camera.main.orthographicSize;
        cam.cullingMask = 1 << (int)cullMask;
        return cam;
    }

    private static ParticleSystem MakeParticles(Vector2 screenSpace, ParticleSystem system, Camera cam)
    {
        var worldSpace = ScreenToWorldAtDepth(screenSpace, cam);
        var particles = Instantiate(system.gameObject, worldSpace, system.transform.rotation).GetComponent<ParticleSystem>();
        // Parenting to the camera lets the particles move with it and get destroyed with it.
        particles.transform.SetParent(cam.transform);
        return particles;
    }

    private static Vector3 ScreenToWorldAtDepth(Vector2 screenSpace, Camera cam)
    {
        // instantiateDepth is the distance in front of the particle camera, so every burst spawns
        // 10 units along its view axis.
        return cam.ScreenToWorldPoint(new Vector3(screenSpace.x, screenSpace.y, instantiateDepth));
    }
}
