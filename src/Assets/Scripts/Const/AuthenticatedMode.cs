// How the player is signed in to GameSparks; stored as an int in PlayerPrefs "authenticatedMode", where 0 (the default) is ACCOUNT.
public enum AuthenticatedMode
{
	ACCOUNT
}
