/*
 * When the path ends, tells the stage manager the flyover is done.
 */
using UnityEngine;

public class MedalBossPathFollower_StageFlyover : MedalBossPathFollower 
{
	protected override void OnFinishedFollowingPath()
	{
		StageManager.instance.OnFlyoverFollowerFinished();
	}
}
