// The mission played in a stage: its properties, each with its progress.
public class Mission
{
	public MissionProperty[] properties;
}
