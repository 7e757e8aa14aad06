/*
 * Fires an instant chain-lightning shot from each fire point. A raycast damages whatever
 * targettable it hits; given a target list, the bolt then hops from each target's bullseye toward
 * the next, adding damageBonusPerHit per hop after a 0.1 second pause. The override starts one
 * coroutine per fire point, so all chains run at once. Start and Initialize both set the Lightning
 * fire behavior before the base setup runs.
 */
using UnityEngine;
using System.Collections;

public class ChainLightningWeaponController : GenericWeaponController {
    public float damageBonusPerHit = 0f;

    protected override void Start()
    {
        firingBehavior = GenericWeaponFireBehavior.Lightning;

        base.Start();
    }

    public override void Initialize(IDamager owner, SkillData skill, WeaponFirePoint[] newFirePoints)
    {
        firingBehavior = GenericWeaponFireBehavior.Lightning;

        base.Initialize(owner, skill, newFirePoints);
    }

    protected override IEnumerator DoFire_Lightning(ITargettable[] target = null)
    {
        for (int i = 0; i < firePointsNode.Length; i++)
        {
            // Fire from every fire point
            StartCoroutine(DoFire_Lightning(target, i));
        }
        yield break;
    }

    private IEnumerator DoFire_Lightning(ITargettable[] target, int i)
    {
        Vector3 firePos = firePointsNode[i].position;
        Vector3 fireDir = firePointsNode[i].forward;

        if (target != null) {
            // The first leg starts at the fire point but aims along the line from the owner's
            // bullseye to the first target.
            fireDir = (target[0].GetBullseyePt() - ((ITargettable)owner).GetBullseyePt()).normalized;
        }

        float actualDamage = power;

        // Loops once with no targets, else once per target; e.g. three targets, power 10, bonus 5
        // send 10, 15 and 20 to whatever each ray hits.
        for (int iTarget = 0; iTarget < (target == null ? 1 : target.Length); iTarget++) {
            Ray ray = new Ray(firePos + fireDir * spawnOffset, fireDir);

            InstantBulletParticlePair firePrefabInst = Instantiate(firePrefab).GetComponent<InstantBulletParticlePair>();
            firePrefabInst.gameObject.SetActive(false);
            // Placed at the origin; the Fire calls below pass the real positions.
            firePrefabInst.transform.position = Vector3.zero;       // effect suppose to follow up the GUN BARREL, not FIRE-POINT
            firePrefabInst.transform.rotation = Quaternion.identity;

            RaycastHit rayCastHit;
            if (Physics.Raycast(ray, out rayCastHit, instant_maxRange, instant_hitLayerMask)) {
                ITargettable hitTargettable = null;
                // Prefers the rigidbody's component so hits on child colliders resolve to the
                // owning body.
                if (rayCastHit.collider.attachedRigidbody != null) {
                    hitTargettable = rayCastHit.collider.attachedRigidbody.GetComponent<ITargettable>();
                }
                else {
                    hitTargettable = rayCastHit.collider.GetComponent<ITargettable>();
                }
                if (hitTargettable != null) {
                    owner.SendDamage(hitTargettable, SourceSkill.id, actualDamage);
                }

                if (firePoints[i].animation != null)
                    firePoints[i].animation.Play();

                firePrefabInst.FireFromLocalPos(firePos, Quaternion.FromToRotation(Vector3.forward, fireDir), rayCastHit.point, rayCastHit.normal);
            }
            else if (instant_showFireEffectEvenOnMiss) {
                if (firePoints[i].animation != null)
                    firePoints[i].animation.Play();

                // On a miss the effect ends at a third of the maximum range.
                firePrefabInst.FireFromLocalPosNoHit(firePos, Quaternion.FromToRotation(Vector3.forward, fireDir), ray.GetPoint(instant_maxRange / 3f));
            }
            else {
                Destroy(firePrefabInst.gameObject); // no effect is shown
            }

            // After the last target there is no further hop, bonus or wait.
            if (target != null && iTarget < target.Length - 1) {
                firePos = target[iTarget].GetBullseyePt();
                fireDir = (target[iTarget + 1].GetBullseyePt() - firePos).normalized;

                actualDamage += damageBonusPerHit;
                yield return new WaitForSeconds(0.1f);
            }
        }
    }

}
