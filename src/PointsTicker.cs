/// <summary>
/// Whether the run clock is running: set when the player takes control and cleared at game over.
/// </summary>
public static class PointsTicker
{
    public static bool startTicking;
}
