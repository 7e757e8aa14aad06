using System.Collections.Generic;
using UnityEngine;

// The base of a responder: subscribes to its events while enabled, and when one passes its filters
// runs its actions in order, each after its own delay.
public abstract class StageEventResponder : MonoBehaviour
{
	public EntityEventFilterType[] filterMethods = new EntityEventFilterType[0];
	public string[] filterValues = new string[0];
	public EventResponderAction[] actions = new EventResponderAction[0];

	private List<ExecutingAction> executingActions = new List<ExecutingAction>();

	protected abstract void SubscribeToEvents();

	protected abstract void UnsubscribeEvents();

	protected virtual void OnEnable()
	{
		SubscribeToEvents();
	}

	protected virtual void OnDisable()
	{
		UnsubscribeEvents();
	}

	protected void DoActions(ref EntityEventArgs args)
	{
		for (int i = 0; i < actions.Length; i++)
		{
			executingActions.Add(new ExecutingAction(actions[i].delay, i, args));
		}
		RunDueActions();
	}

	protected virtual void Update()
	{
		for (int i = 0; i < executingActions.Count; i++)
		{
			executingActions[i].timeRemaining -= Time.deltaTime;
		}
		RunDueActions();
	}

	// Runs, in the order they were listed, the actions whose delay has passed.
	private void RunDueActions()
	{
		for (int i = 0; i < executingActions.Count; i++)
		{
			ExecutingAction executing = executingActions[i];
			if (executing.timeRemaining > 0f)
			{
				continue;
			}
			executingActions.RemoveAt(i--);
			EntityEventArgs args = executing.args;
			if (actions[executing.actionIx] != null)
			{
				actions[executing.actionIx].Act(ref args);
			}
		}
	}
}
