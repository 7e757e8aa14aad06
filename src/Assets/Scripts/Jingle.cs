// The jingles that MusicController.PlayJingle plays.
public enum Jingle
{
	MissionClear,
	MissionEnd,
	InsectCapture,
	NewHighScore
}
