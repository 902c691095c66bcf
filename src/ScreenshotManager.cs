/*
 * Keeps the latest gameplay frame as a temporary render texture and can turn it into an image. A
 * second camera shows that frame with the score, and the result is read into a Texture2D, saved as
 * a JPEG and returned whole or cropped. Game events call SetSnapshot_Event or SetSnapshotNow,
 * which keep the highest-priority pending request, and Update fires it once its time comes.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;
using System.IO;

public class ScreenshotManager : MonoBehaviour
{
    public static ScreenshotManager inst = null;
	public Camera cam;
    public RenderTexture ssRT;

    private float lastCapture = 0.0f;

    public bool takeShot = false;
    public float takeShotDelay = 0.0f;

    public List<ScreenShotPriority> priorities = new List<ScreenShotPriority>();

    public Texture2D screenshotT;

    [Header("Screenshot Mangler")]
    public GameObject ssCameraGO;
    public Camera ssCamera;
    public RawImage ssImage;
    public Text ssScore;

    public List<RenderTexture> snapshots = new List<RenderTexture>();
    public List<float> snapshotQuadrant = new List<float>();
    /// <summary>
    /// Snapshot keeps at most this many textures and releases the oldest; with 1, a second capture
    /// releases the first.
    /// </summary>
    int frames = 1;
    public float captureInterval = 1.0f;


    /// <summary>
    /// Reset to -1 on enable, so a priority of 0 or higher is accepted again.
    /// </summary>
    public int lastPriority = -1;
    void Awake()
	{
		inst = this;
	}

    void OnEnable()
    {
        screenshotT = null;
        lastPriority = -1;
    }

	void Update()
	{
        if (takeShot && takeShotDelay <= Time.time)
        {
            takeShot = false;
            Snapshot();
        }
    }


    /// <summary>
    /// A higher priority than any earlier request replaces the pending shot, an equal one replaces
    /// it half the time, and a lower one is ignored. With useRandomRange, a delay of 2 fires
    /// between 1 and 2 seconds from now.
    /// </summary>
    public void SetSnapshotNow(float delay = 0.0f, int priority = 1, bool useRandomRange = false)
    {
        if (priority > lastPriority)
        {
            lastPriority = priority;

            if (delay > 0.0f)
            {
				if (useRandomRange) 
				{
					takeShotDelay = Time.time + Random.Range (delay*0.5f, delay);
				} 
				else 
				{
					takeShotDelay = Time.time + delay;
				}
                
            }
            else
            {
                takeShotDelay = Time.time;
            }

            takeShot = true;
        }
        else if (priority == lastPriority)
        {
            if (Random.Range(0, 100) < 50)
            {
                if (delay > 0.0f)
                {
					if (useRandomRange) 
					{
						takeShotDelay = Time.time + Random.Range (delay*0.5f, delay);
					} 
					else 
					{
						takeShotDelay = Time.time + delay;
					}

                }
                else
                {
                    takeShotDelay = Time.time;
                }

                takeShot = true;
            }
        }
    }

    public void SetSnapshot_Event(ScreenShotEvents sEvent)
    {
        // Uses the first entry set up for the event; an event with no entry requests nothing.
        ScreenShotPriority shot = priorities.Find(p => p.shotEvent == sEvent);
        if (shot != null)
        {
            SetSnapshotNow(shot.timeDelay, shot.priority, shot.useRandomRange);
        }
    }

	void Snapshot()
	{
        RenderTexture snapshot = SnapshotCamera(Screen.width, Screen.height, cam);

        snapshots.Add(snapshot);

        if (snapshots.Count > frames)
        {
            RenderTexture.ReleaseTemporary(snapshots[0]);
            snapshots.RemoveAt(0);
        }
    }

    /// <summary>
    /// Renders cam once into a new temporary texture with a 16-bit depth buffer and restores its
    /// previous target; the caller owns the result and releases it with ReleaseTemporary.
    /// </summary>
    public static RenderTexture SnapshotCamera(int width, int height, Camera cam)
    {
        RenderTexture snapshot = RenderTexture.GetTemporary(width, height, 16);

        var previousTargetTexture = cam.targetTexture;
        cam.targetTexture = snapshot;
        cam.Render();
        cam.targetTexture = previousTargetTexture;
        cam.ResetAspect();

        return snapshot;
    }

    /// <summary>
    /// Needs a stored snapshot. The ssCamera scene shows that snapshot with the current score and
    /// is rendered. The render is read into an RGB24 texture, the scene is hidden again, and the
    /// texture is written to happy.jpg in persistentDataPath at quality 85.
    /// </summary>
    public void TakeScreenshot()
    {
        if (snapshots.Count > 0 && snapshots[0] != null)
        {
            MangleScreenshot(true);
            ssRT = SnapshotCamera(Screen.width, Screen.height, ssCamera);

            Destroy(screenshotT);
            screenshotT = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);

            // ReadPixels copies from the active RenderTexture, so this must be set first and the
            // earlier one put back after.
            RenderTexture previousActive = RenderTexture.active;
            RenderTexture.active = ssRT;
            screenshotT.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            screenshotT.Apply();
            RenderTexture.active = previousActive;

            MangleScreenshot(false);

            string fname = string.Format("{0}/happy.jpg", Application.persistentDataPath);
            byte[] bytes = screenshotT.EncodeToJPG(85);

            File.WriteAllBytes(fname, bytes);
            bytes = null;

            // Only the composed render is released; the stored snapshot stays.
            RenderTexture.ReleaseTemporary(ssRT);

        }
    }

    public void ResetOnBeginPlay()
    {
        Destroy(screenshotT);
        screenshotT = null;
    }

    /// <summary>
    /// Texture rows count from the bottom, and the crop keeps one third of the height. It starts at
    /// 0 when quadrant is 1.06 or less, at 30% above 1.06, and at 60% above 2.1. On a 1920-pixel
    /// image that is 640 rows starting at 0, 576 or 1152.
    /// </summary>
    public Texture2D GetScreenshot_Cropped()
    {
        if (screenshotT == null)
        {
            TakeScreenshot();
        }
        if (screenshotT != null)
        {
            int startY = 0;

            float quadrant = snapshotQuadrant[(frames - 1)];

            int cropHeight = screenshotT.height / 3;

            if (quadrant > 2.1f) // HUGE
            {
                startY = Mathf.RoundToInt(screenshotT.height * 0.6f);
            }
            else if (quadrant > 1.06f) // HAPPY
            {
                startY = Mathf.RoundToInt(screenshotT.height * 0.3f);
            }
            else
            {
                startY = 0;
            }
            Debug.Log("Screenshot y " + quadrant + " startY " + startY + " height " + cropHeight);
            Debug.Log(string.Format("ScreenshotT ({0}.{1})", screenshotT.width, screenshotT.height));
            Color[] pixels = screenshotT.GetPixels(0, startY, screenshotT.width, cropHeight);

            Texture2D newAspect = new Texture2D(Screen.width, cropHeight);
            newAspect.SetPixels(pixels);
            newAspect.Apply();

            return newAspect;
        }
        else
        {
            return screenshotT;
        }
    }

    public Texture2D GetScreenshot()
    {
        TakeScreenshot();
        return screenshotT;

    }

	/// <summary>
	/// Fills the scene with the first kept snapshot and the score before enabling its camera
	/// object; false only hides it.
	/// </summary>
	public void MangleScreenshot(bool go)
	{
        if (go)
        {
            ssImage.texture = snapshots[0];
            ssScore.text = PointsRecorder.Instance.Points.ToString();
        }

        ssCameraGO.SetActive(go);
    }
}

/// <summary>
/// Inspector entry that maps a screenshot event to the priority, delay and random-delay flag passed
/// to SetSnapshotNow.
/// </summary>
[System.Serializable]
public class ScreenShotPriority
{
    public ScreenShotEvents shotEvent = ScreenShotEvents.Generic;
    public int priority = 0;
    public float timeDelay = 0.2f;
    public bool useRandomRange = false;
}
