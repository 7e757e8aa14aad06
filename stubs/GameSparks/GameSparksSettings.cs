// Stand-in for the GameSparks Unity SDK's GameSparksSettings asset: the game runs against the live (not the preview) backend.
public class GameSparksSettings
{
	public static bool PreviewBuild { get; set; }
}
