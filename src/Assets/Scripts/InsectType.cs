public enum InsectType
{
	// The kinds are numbered from 0 (the collection's tabs cast their index to InsectType); Unknown asks for every insect.
	Unknown = -1
}
