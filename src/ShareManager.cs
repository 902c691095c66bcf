using UnityEngine;
using System.IO;

public class ShareManager : MonoBehaviour
{
	public static ShareManager Instance;
	public string GameLink;
	public string GameName = "Ink or Swim";
	public string SharingText = "Ink or Swim";
	public bool CanCountingScore = true;

	private NativeShare nsh;
	public string filePath;
	public Texture2D screenshot;

	void Awake()
	{
		Instance = this;
	}

	void Start() { }

	// Update is called once per frame
	void Update() { }

	public void Share()
	{
		// Saves on the first call and whenever a captured screenshot is still live; without a new
		// capture since the last save, later calls reshare the same file.
		if (nsh == null || screenshot != null)
		{
			// Needs CreateRandomScreenshot to have run, because screenshot must be a live texture.
			SaveScreenshot();
		}

		// The delay lets the file write finish before the dialog opens.
		Invoke("ShowShareDialog", 0.2f);
	}
	public void ShowShareDialog1(string text, string path)
	{
		nsh = new NativeShare();
		nsh.AddFile(path);
		nsh.SetSubject(GameName).SetText(text);
		nsh.Share();
	}

	void ShowShareDialog()
	{
		if (nsh == null)
		{
			nsh = new NativeShare();
			nsh.AddFile(filePath);
			nsh.SetSubject(GameName).SetText(SharingText);
		}
		nsh.Share();
	}

	public void CreateRandomScreenshot()
	{
		CanCountingScore = false;
		Destroy(screenshot);
		screenshot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		// Reads the whole screen from the active render target into a texture of the same size.
		screenshot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		screenshot.Apply();
	}
	private void SaveScreenshot()
	{
		filePath = Path.Combine(Application.temporaryCachePath, "sharedimg.png");
		print(filePath);
		File.WriteAllBytes(filePath, screenshot.EncodeToPNG());
		// The texture is destroyed one second after encoding, so it must be recreated before
		// another save.
		Invoke("DestroyScreenshot", 1.0f);
	}

	void DestroyScreenshot()
	{
		Destroy(screenshot);
	}
}
