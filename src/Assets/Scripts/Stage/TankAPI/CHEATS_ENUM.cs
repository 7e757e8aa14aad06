// The cheats that the cheat menu's enablers and sliders stand for; no cheat is named in the code.
public enum CHEATS_ENUM
{
	None
}
