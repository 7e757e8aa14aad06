/*
 * Fired bomb that explodes when its fuse coroutine runs out, and optionally on contact. Fire
 * starts the countdown next to the base launch. Each physics step the bomb faces its velocity,
 * accelerates and raycasts one step ahead, so a ray hit still ends it even when ExplodeOnContact
 * is false. When the fuse ends, BombZone triggers DoDamage once at the bomb's position and
 * OnHitObj finishes it.
 */
using System; using System.Collections.Generic; using System.Linq; using System.Text; using System.Collections; using UnityEngine; using System.Threading;

public class EntityProjectileBomb : EntityProjectile {

    [Tooltip("Bomb Timer Time")]
    public float bombFuseTime = 6.0f;
    private float bombTimeLeft = 0;
    
    public bool ExplodeOnContact;

	protected override void OnInstantiated(GameEntity sender, bool localInstantiation, object[] extraData = null, int exIx = 4) {
		base.OnInstantiated(sender, localInstantiation, extraData, exIx);
				
		
		exIx += 3; //get past skills
        if (extraData.Length > exIx)
        {
            Vector3 direction = (Vector3)extraData[exIx];
            Fire(direction);
        }
    }

	public override void Fire(Vector3 direction)
    {
        base.Fire(direction);
        StartCoroutine(StartBombCountdown(bombFuseTime));
    }

    void FixedUpdate(){

        if (!on) return;

		if(lifeTime > 0 && Time.time >= autoDestroyTime)
        {
           OnTimedOut();
        }

		if( on && isLive && thisRigidbody ){

			transform.LookAt( transform.position + thisRigidbody.velocity );
			if( acceleration != 0f )
				thisRigidbody.AddForce( transform.forward * acceleration, ForceMode.Acceleration );
           
			Ray ray = new Ray( transform.position, thisRigidbody.velocity );
			RaycastHit hit;
			// The ray covers exactly one step ahead: at 250 units/s and a 0.02 s fixed step it is
			// 5 units, which catches hits a fast body could pass between steps.
			if( Physics.Raycast( ray, out hit, thisRigidbody.velocity.magnitude * Time.fixedDeltaTime, hitLayerMask.value, QueryTriggerInteraction.Collide ) )
			{
				GameObject go = null;
				if( hit.rigidbody != null )
				{
					go = hit.rigidbody.gameObject;
				}else if( hit.collider != null ){
					go = hit.collider.gameObject;
				}

				if( go )
				{
					ITargettable t = go.GetComponent<ITargettable>();
					// A hit on the sender is ignored for this step and the bomb keeps flying.
					if( t != null && t.GUID == firedByGUID )
					{
						return;
					}
					// Snaps to the hit point so the explosion centre and the broken prefab appear
					// at the impact.
					transform.position = hit.point;
					thisRigidbody.position = hit.point;
					DoDamage( go, hit.point );
					isLive = false;
					OnHitObj ( go ); 
				}
			}
        }
            
    }

    private void BombZone(Vector3 center, float radius)
    {
        // Queries all layers; the first collider found only serves to start DoDamage, which runs
        // its own hitLayerMask sphere when explosionRadius is above 0. If nothing overlaps, no
        // damage is done.
        Collider[] hitColliders = Physics.OverlapSphere(center, radius);
        for (var i = 0; i < hitColliders.Length; i++)
        {
            GameObject go = hitColliders[i].attachedRigidbody != null ? hitColliders[i].attachedRigidbody.gameObject : hitColliders[i].gameObject;
            DoDamage(go, transform.position);
            break; // DoDamage already hurts everything in the radius, once
        }
    }

    IEnumerator StartBombCountdown(float bombFuseTime)
	{
		{
			float timeLeft = bombFuseTime;
			// Counts down by frame time: a 6 s fuse at 60 fps takes about 360 frames.
			while (timeLeft > 0)
			{
				bombTimeLeft = timeLeft;
				timeLeft -= Time.deltaTime;
				yield return null;
			}
			BombZone(transform.position, explosionRadius);
			// Passing the bomb itself as the hit object spawns the broken prefab and, with
			// autoBroken, hides the bomb.
			OnHitObj(gameObject);
			yield return null;
		}
	}

	protected override void OnCollisionEnter(Collision collision)
	{
		// Without ExplodeOnContact, physics contacts are ignored and only the fuse or the raycast
		// ends the bomb.
		if( ExplodeOnContact )
		{
			base.OnCollisionEnter(collision);
		}
	}

	protected override void OnTriggerEnter(Collider collision)
	{
		if (ExplodeOnContact)
		{
			base.OnTriggerEnter(collision);
		}
	}
}
