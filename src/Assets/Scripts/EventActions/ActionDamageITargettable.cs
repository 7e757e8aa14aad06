/*
 * Deals dmgAmount damage, tagged with dmgSkillID, to the assigned target if it implements
 * ITargettable. The event sender is credited as the attacker when a sender GUID is given.
 */
using UnityEngine;

public class ActionDamageITargettable : EventResponderAction {

	public GameEntity target;

	public string dmgSkillID = "unknown";

	public float dmgAmount = 100;

	public override void Act(ref EntityEventArgs args) {

		if(target is ITargettable)
		{
			GameEntity sender = null;
			if(!string.IsNullOrEmpty(args.senderGUID))
			{
				sender = GameEntity.EntityWithGUID(args.senderGUID);
			}

			((ITargettable)target).Damage(sender, dmgSkillID, dmgAmount);

		}
	}
    
}
