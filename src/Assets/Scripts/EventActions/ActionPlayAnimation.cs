/*
 * Plays one clip on a legacy Animation component at a chosen speed when triggered, through the
 * PlayRT coroutine run on this behaviour.
 */
using UnityEngine;

public class ActionPlayAnimation : EventResponderAction {

	public Animation animationComponent;

	public AnimationClip specificClipToPlay;

	public bool useTimeScale;

	public float playbackSpeed = 1f;

    void Start()
    {
        // Configuration is checked once at Start, so a missing reference shows in the log before
        // any event arrives.
        if(animationComponent == null || specificClipToPlay == null)
        {
            Debug.LogError("Badly configured action. This error written in by Renvevik to remind us of problems with nests on 7-26-2018");
        }
    }

	public override void Act(ref EntityEventArgs args) {

		if(animationComponent == null || specificClipToPlay == null)
        {
            return;
        }

		// The speed is set on the clip's AnimationState, found by clip name, before playback
		// starts.
		animationComponent[specificClipToPlay.name].speed = playbackSpeed;
		StartCoroutine(animationComponent.PlayRT(specificClipToPlay.name, useTimeScale, null));

	}

}
