// The kinds of consumable items an agent carries; the code names none.
public enum EntityConsumableType
{
}
