/*
 * Tap-to-fire skill that aims the tank's turret and fires its weapons. The UI queues up to
 * maxChainTargets targets with ChainFireTargets, or a point with FireAtNonTarget. Each
 * Tank_OnUpdateTurret call waits until every weapon is ready, turns the turret toward the first
 * target or the point, and fires once the turret faces it. After firing, targets are consumed one
 * at a time or all at once, unless a single-target lock-on keeps the target while it stays in line
 * of sight. Initialize must run before the other methods, since it creates the target list and
 * subscribes to entity destruction.
 */
using UnityEngine;

public partial class SkillTapToFire : Skill
{
	/// <summary>
	/// Can be set beforehand; otherwise Initialize fills it from this object's children.
	/// </summary>
	public IWeaponController[] weapons;
	private Vector3 _fireAtNonTargetPos;

    [Tooltip("Whether or not this tapToFire is allowed to lock-on to a target. This means it will keep firing at it without further input.")]
    public bool canLockOn = false;
    [Tooltip("If this is configured with maxChainTargets being greater than 1, then we'll fire at each target in the chain in order. Otherwise, only 1 fire event happens on the weapons (and the whole chain data is passed to that event)")]
    public bool chainOneAtATime;
    [Tooltip("How many enemies the user can select for this skill (via the ui) at once")]
    public int maxChainTargets = 5;

    ListITargettable _chainFireTargets;
    bool _fireAtNonTarget = false;
    bool _lockOnActive;
    bool disabledGun;

    public bool CanChain
    {
        get { return maxChainTargets > 1; }
    }
    public ITargettable GetLockedOnTarget()
    {
        return _lockOnActive && _chainFireTargets.Count > 0 ? _chainFireTargets[0] : null;
    }

    private void OnDestroy()
    {
        // Stops an error of removing a null object from the _chainFireTargets.
        EntityEvents.OnEntityWillDestroy -= OnEntityWillDestroy;
    }
    void OnEntityWillDestroy(GameEntity entity, EntityEventArgs args)
    {
        // Walks backward so RemoveAt does not shift unvisited entries and skip one.
        for (int i = _chainFireTargets.Count - 1; i >= 0; i--)
        {
            if (_chainFireTargets[i].GetEntity() == entity)
            {
                _chainFireTargets.RemoveAt(i);
            }
        }
    }

    public override void Initialize(AgentTank tank, SkillData skillData)
	{	
		if(weapons == null)
		{
			weapons = GetComponentsInChildren<IWeaponController>();
		}	

		// Weapons with no fire points of their own get the tank's cannon fire point and animation.
		WeaponFirePoint[] firePoints = {new WeaponFirePoint(){transform = tank.cannonFirePt, animation = tank.cannonFireAnim}};
		for(int i = 0; i < weapons.Length; i++)
		{
			if(weapons[i].GetFirePoints() == null || weapons[i].GetFirePoints().Length == 0)
			{
                weapons[i].Initialize(tank, skillData, firePoints);
			}
        }

        base.Initialize(tank, skillData);

        _chainFireTargets = new ListITargettable(maxChainTargets);
        EntityEvents.OnEntityWillDestroy += OnEntityWillDestroy;
	}

    public void ClearChainFireTargets()
    {
        _chainFireTargets.Clear();
        _lockOnActive = false;
    }
    public bool CanChainFireTarget(ITargettable target)
    {
        //by default, any target is fired at
        return true;
    }
    public bool ChainFireTargets(ITargettable[] targets, bool lockOn = false)
    {
        // Example: with maxChainTargets 5, six targets are refused and the old queue is left
        // untouched.
        if (targets == null || targets.Length == 0 || targets.Length > maxChainTargets)
        {
            return false;
        }

        _chainFireTargets.Clear();
        // Lock-on needs exactly one target, the caller's request and canLockOn together.
        _lockOnActive = targets.Length == 1 && lockOn && canLockOn;

        if (!CanChain)
        {
            _chainFireTargets.Add(targets[0]);
            return true;
        }

        for (int i = 0; i < targets.Length; i++)
        {
            _chainFireTargets.Add(targets[i]);
        }

        return true;
    }


    public void FireAtNonTarget(Vector3 pos)
    {
        // A queued target takes priority, so a point tapped while targets are pending is ignored.
        if (_chainFireTargets.Count > 0)
            return;

        _fireAtNonTarget = true;
        _fireAtNonTargetPos = pos;
    }

    public override bool Tank_OnUpdateTurret(TankTurretController turret)
	{
        if (!enabled)
            return false;

        for (int i = 0; i < weapons.Length; i++)
        {
            // While any weapon is not ready, the turret is left where it is and true is still
            // returned.
            if (!weapons[i].isReady)
            {
                return true;
            }
        }


        if (_chainFireTargets.Count > 0 && _chainFireTargets[0] != null)
        {
            var chainFireTarget = _chainFireTargets[0];
            turret.SetTarget(chainFireTarget.GetBullseyePt());

            if (turret.FacingTargetDirection())
            {
                for (int i = 0; i < weapons.Length; i++)
                {
                    // Each weapon gets the whole remaining queue. Example: three targets fired one
                    // at a time give three fire events, with arrays of three, two, then one.
                    weapons[i].Fire(_chainFireTargets.ToArray());
                }

                if (!_lockOnActive)
                {
                    if (chainOneAtATime)
                    {
                        _chainFireTargets.RemoveAt(0);
                    }
                    else
                    {
                        _chainFireTargets.Clear();
                    }
                }
                else
                {
                    RaycastHit hit;
                    // The lock holds if the line from the tank hits nothing, or hits the target or
                    // its rigidbody's object. Anything else in the way drops the lock and consumes
                    // the target as a normal shot would.
                    if (Physics.Linecast(_tank.centerOfGravity.position, chainFireTarget.transform.position, out hit, _tank.lineOfSightMask.value))
                    {
                        var hitGo = hit.collider.gameObject;
                        if (hitGo == _chainFireTargets[0].gameObject || (hit.collider.attachedRigidbody != null && hit.collider.attachedRigidbody.gameObject == _chainFireTargets[0].gameObject))
                        {
                            //nothing to change, ray cast says same target
                        }
                        else
                        {
                            _lockOnActive = false;
                            if (chainOneAtATime)
                            {
                                _chainFireTargets.RemoveAt(0);
                            }
                            else
                            {
                                _chainFireTargets.Clear();
                            }
                        }
                    }
                }
            }
        }
        else if (_fireAtNonTarget)
        {
            turret.SetTarget(_fireAtNonTargetPos);

            if (turret.FacingTargetDirection())
            {
                for (int i = 0; i < weapons.Length; i++)
                {
                    weapons[i].Fire();
                }
                // Cleared only after firing, so the point keeps being aimed at until the turret
                // faces it.
                _fireAtNonTarget = false;
            }
        }
        else
        {
            // With nothing to shoot, the turret turns back toward its parent's forward.
            turret.SetParentDirection();
        }

        return true;
	}




}
