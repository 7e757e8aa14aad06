/*
 * Moves a projectile along a scripted arc from shootPos to a target point instead of by rigidbody
 * velocity. OnInstantiated reads the start position and then the target from the instantiation
 * data, after the three values the base class used, and hands the target to Fire. Each physics
 * step, FixedUpdate places the projectile on the straight line between the two points by elapsed
 * fraction and raises it by the curve value times ShotHeight.
 */
using System; using System.Collections.Generic; using System.Linq; using System.Text; using System.Collections; using UnityEngine; using System.Threading;

public partial class EntityProjectileBallisticGuided : EntityProjectile
{
    private Vector3 shootPos;
    private Vector3 targetPos;

    public EntityProjectileBallisticGuided()
    {
        shootPos = Vector3.zero;
        targetPos = Vector3.zero;
    }

    public AnimationCurve curve;
    public AnimationCurve[] alternativeCurves;
    [Range(0,1)]
    public float ShotHeightDistanceMult;
    private float distance;
    private float shotTime;
    private float shotSpeed;
    private float ShotHeight;
    

    protected override void OnInstantiated(GameEntity sender, bool localInstantiation, object[] extraData = null, int exIx = 4)
    {
        base.OnInstantiated(sender, localInstantiation, extraData, exIx);
        exIx += 3; //get past skills
        if (extraData.Length > exIx)
        {
            shootPos = (Vector3)extraData[exIx];
        }
        exIx++;
        if (extraData.Length > exIx)
        {
            Fire((Vector3)extraData[exIx]);
        }
    }


    public override void Fire(Vector3 targposition)
    {
        // A zero direction leaves the rigidbody still while the base class starts the lifetime
        // clock and sets isLive; position then comes only from FixedUpdate.
        base.Fire(Vector3.zero);
        targetPos = targposition;

        distance = Vector3.Distance(shootPos, targetPos);

        shotTime = Time.time;
        shotSpeed = projectileVelocity;
        // Arc height scales with range: 100 units at a multiplier of 0.3 gives a peak offset of 30
        // times the curve value.
        ShotHeight = distance * ShotHeightDistanceMult;

        transform.LookAt(targetPos);
    }

    void FixedUpdate()
    {
        if (!on) return;

        if(lifeTime > 0 && Time.time >= autoDestroyTime)
        {
           OnTimedOut();
        }

        if (on && isLive)
        {
            //calc new position
            if (thisRigidbody)
            {
                // Fraction of the path covered at a constant projectileVelocity: with speed 250
                // and distance 100, completion reaches 1 after 0.4 s. Lerp clamps values past 1,
                // so the straight-line point then stays at the target.
                float completion = ((Time.time - shotTime) * shotSpeed / distance);
                

                Vector3 newPos = Vector3.Lerp(shootPos, targetPos, completion);
                //alter height
                newPos.y += curve.Evaluate(completion) * ShotHeight;

                transform.position = newPos;
            }
        }        
    }
}
