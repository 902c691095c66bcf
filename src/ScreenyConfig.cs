/// <summary>
/// One entry of a ScreenshotCommand's configs; nothing reads its settings.
/// </summary>
[System.Serializable]
public class ScreenyConfig
{
}
