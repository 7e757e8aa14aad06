// The songs that MusicController.PlaySong plays.
public enum Song
{
	MainTheme,
	MenuTheme,
	RegularBattleTheme,
	BossBattle,
	Prologue
}
