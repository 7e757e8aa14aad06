/*
 * Base for tank skills. Initialize stores the tank and skill data, creates the duration and
 * cooldown timers and adds a SkillSound, and it must run before Use or any timer property. Use
 * refuses while the cooldown runs; otherwise it announces the use, enables the component and
 * starts the timers. Update then disables the component when the duration runs out and otherwise
 * calls SkillUpdate. Subclasses override Use and the Tank_ hooks, which return neutral values here
 * and while the skill is disabled.
 */
using UnityEngine;

public class Skill : MonoBehaviour {

	protected Timer _durationTimer;
	protected Timer _cooldownTimer;
	protected AgentTank _tank;
	protected bool _initialized;
	protected SkillData _skillDat;
	protected SkillSound skillSound;
    
    public float duration { get { return _skillDat.duration; } }
    public float cooldown { get { return _skillDat.cooldown; } }
    /// <summary>
    /// A cooldown or duration of zero or less reports 0 without reading its timer.
    /// </summary>
    public float cooldownRemaining { get { return (cooldown > 0.0f ? _cooldownTimer.timeRemaining : 0.0f); } }
    public float durationRemaining { get { return (duration > 0.0f ? _durationTimer.timeRemaining : 0.0f); } }
    public float cooldownPercentRemaining { get { return (cooldown > 0.0f ? _cooldownTimer.percentTimeRemaining : 0.0f); } }
    public float durationPercentRemaining { get { return (duration > 0.0f ? _durationTimer.percentTimeRemaining : 0.0f); } }
    
	public event EntityEvent OnUsed;

	public string SkillDataID { get { return _skillDat.id; } }
    public string SkillGroupID { get { return _skillDat.groupID; } }
    
    public SkillCategoryType GetSkillType() {
        return _skillDat.group.skillCategory;
    }

    public virtual void Initialize(AgentTank tank, SkillData skillData)
	{
		_skillDat = skillData;
		_tank = tank;
		_durationTimer = new Timer(true);
		_cooldownTimer = new Timer(true);
		
		InitSkillSound();
	}
	
	private void InitSkillSound()
	{
		skillSound = (SkillSound)this.gameObject.AddComponent(typeof(SkillSound));
	}

    public virtual float Tank_GetPercentDmgModifier() {
        return 1.0f;
    }

    public virtual int Tank_GetFlatDmgModifier() {
        return 0;
    }

    public virtual bool Use() {
        // A skill with no positive cooldown can be used again immediately.
        if (cooldown > 0.0f && _cooldownTimer.timeRemaining > 0.0f) {
            return false;
        }

        // The use is sent both through EntityEvents and to this skill's own OnUsed subscribers,
        // before either timer starts.
        EntityEvents.BroadcastEntityEvent(_tank, new EntityEventArgs(_tank, EFEvent.OnSkillUsed, null, _skillDat.id));
		if (OnUsed != null)
		{
			OnUsed(_tank, new EntityEventArgs(_tank, EFEvent.OnSkillUsed));
		}
       // Re-enabling lets Update run again after an earlier duration ended.
       enabled = true;

        if (duration > 0.0f) {
            _durationTimer.Start(duration);
        }

        if (cooldown > 0.0f) {
            _cooldownTimer.Start(cooldown);
        }
        

        return true;
    }

    void Update() {
        // With no positive duration the component stays enabled and SkillUpdate runs every frame;
        // a subclass that declares its own Update replaces this one, so for it neither the check
        // nor SkillUpdate runs.
        if (duration > 0.0f && _durationTimer.timeRemaining <= 0.0f) {
            enabled = false;
        } else {
            SkillUpdate();
        }
    }

    // Derived Skills will put their logic here
    protected virtual void SkillUpdate() { }

    public virtual void ReduceTimerAndStart(float time){
    	// Restarts the cooldown shortened by time: 8 seconds left, reduced by 3, restarts it at 5.
    	float currentTime = _cooldownTimer.timeRemaining;
    	_cooldownTimer.Start(currentTime-time);
    }
   	
   	
   	/// Blocker Events                                                          
    /************************************************************************/
	// Return true if the tank turret update loop should cease
	public virtual bool Tank_OnUpdateTurret(TankTurretController turret) {
		return false;
	}
	                                                                        
	public virtual void Tank_OnCollisionEnter(Collision collision) {
		if (!enabled) {
			return;
		}
	}
	
	// Return the amount of damage to reduce.
	public virtual float Tank_OnDamage(GameEntity sourceEntity, string sourceSkillID, float damageAmount) {
		if (!enabled) {
			return 0.0f;
		}

		return 0.0f;
    }
    /************************************************************************/
}
