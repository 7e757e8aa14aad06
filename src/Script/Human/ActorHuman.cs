/// <summary>
/// Empty subclass of Actor that declares no members of its own.
/// </summary>
public class ActorHuman : Actor
{
}
