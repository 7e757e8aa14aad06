using UnityEngine;

// A weapon that a skill fires: its fire points, its owner and skill, whether it is ready, and firing at a chain of targets or ahead.
public interface IWeaponController
{
	WeaponFirePoint[] GetFirePoints();
	void Initialize(IDamager owner, SkillData skill, WeaponFirePoint[] firePoints);
	bool isReady { get; }
	void Fire(ITargettable[] chain = null, Animator animator = null, string chargeUpTrigger = null, string fireTrigger = null);
}
