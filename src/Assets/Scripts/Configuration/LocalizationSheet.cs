// The names equal the sheet titles of the localised texts.
public enum LocalizationSheet
{
	CloudCode,
	CommonStrings,
	Event,
	InGameGUI,
	Insects,
	LoginScreen,
	MenuUnity,
	Missions,
	SelectStageUI,
	Skills
}
