/// <summary>
/// Each name is a Languages/ resource file and server text field.
/// </summary>
public enum LanguageCode
{
	EN,
	JA
}
