/*
 * Bullet variant that drugs an insect instead of dealing damage. Configure zeroes power, and
 * OnHitObj pins the dart to an AgentInsect it hits, with probability drugChance, until
 * lifetimeAfterHit runs out. On timeout the insect is told the drug wore off and the particles are
 * hidden before the base timeout runs. A miss or a failed roll lets the dart drop under gravity
 * and time out a second later.
 */
using System; using System.Collections.Generic; using System.Linq; using System.Text; using System.Collections; using UnityEngine; using System.Threading;


public class EntityProjectileDruggedDart : EntityProjectileBullet
{
	[Header("EntityProjectileDruggedDart")]
	public float lifetimeAfterHit = 3f;
	public float drugChance = 1f;
	public GameObject druggedParticles;

	AgentInsect infectedInsect;

	public override void Configure(string firedByGUID, string firedBySkill, float power)
	{
		base.Configure(firedByGUID, firedBySkill, power);
		// Zero power also reaches the Damage calls and any DOT damager, so hits deal no direct
		// damage.
		this.power = 0; //not used
	}

	protected override void OnTimedOut()
	{
		//if we were infecting something, then cure it
		if(infectedInsect != null)
		{
			infectedInsect.DrugDartTimeOut();
			infectedInsect = null;
		}
		if(druggedParticles != null)
		{
			druggedParticles.SetActive(false);
		}
		base.OnTimedOut();

	}

	protected override void OnHitObj(GameObject hitObj)
	{
		if (brokenObject != null)
		{
			Instantiate(brokenObject, transform.position, transform.rotation * brokenObject.transform.rotation);
		}

		ITargettable t = hitObj.GetComponent<ITargettable>();
		if(t == null)
		{
			HitFailed();
			return;
		}
		infectedInsect = t.transform.GetComponent<AgentInsect>();
		// Random.value lies in 0..1, so drugChance 0.25 succeeds on about a quarter of hits and 0
		// never succeeds.
		if(infectedInsect == null || UnityEngine.Random.value >= drugChance)
		{
				HitFailed();
				return;
		}
		
		// Turning off physics and parenting to the hit object keeps the dart stuck to the insect
		// as it moves.
		thisCollider.enabled = false;
		thisRigidbody.isKinematic = true;
		transform.SetParent(hitObj.transform, true);


		// Reuses the base timeout: OnTimedOut now fires lifetimeAfterHit seconds after the hit
		// instead of lifeTime after firing, since this override never hides the dart itself.
		autoDestroyTime = Time.time + lifetimeAfterHit;
		infectedInsect.HitWithDrugDart(firedByGUID);
		if(druggedParticles != null)
		{
			druggedParticles.SetActive(true);
		}



	}

	/// <summary>
	/// Gives a dart that drugged nothing one more second, falling under gravity, before OnTimedOut.
	/// </summary>
	void HitFailed()
	{
		autoDestroyTime = Time.time + 1f;
		thisRigidbody.useGravity = true;
		

	}
}
