/*
 * Calls the named method on every script of the given GameObject through SendMessage, passing this
 * action as the argument.
 */
using UnityEngine;

public class ActionSendObjectMessage : EventResponderAction
{
	public GameObject gameObjectToMessage;

	public string functionName;

	public override void Act(ref EntityEventArgs args)
	{
		if(gameObjectToMessage == null) {
			return;
		}

		gameObjectToMessage.SendMessage(functionName, this);
	}
}
