// Stand-in for ootii's input (com.ootii.Input): IInputSource, where a driver reads its movement axes.
namespace com.ootii.Input
{
	public interface IInputSource
	{
		bool IsEnabled { get; set; }
		float MovementX { get; }
		float MovementY { get; }
	}
}
