/// <summary>
/// Empty subclass of ActorCPU that declares nothing and inherits all behavior.
/// </summary>
public class ActorCPURemoteTank : ActorCPU
{
}
