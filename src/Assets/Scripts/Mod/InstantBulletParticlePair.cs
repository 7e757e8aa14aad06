/*
 * Shows one instant shot as two replayable effects, a fire effect placed in local space and a hit
 * effect placed in world space, and then calls a virtual hook so subclasses can add to the shot.
 * Update keeps the hit effect at its stored pose. Once both effects have deactivated themselves,
 * it destroys or deactivates this object.
 */
using UnityEngine;

public partial class InstantBulletParticlePair : MonoBehaviour
{      
    [SerializeField] protected ParticleAndSoundReplayer fire;
    [SerializeField] protected ParticleAndSoundReplayer hit;
    public bool autoDestroy = true;
    protected Vector3 hitPos;
    protected Quaternion hitRot;

    public void FireFromLocalPos(float hitDist)
    {
        // The hit point lies hitDist along forward with its normal facing back, e.g. at the origin
        // facing +z, hitDist 5 gives (0,0,5) and normal (0,0,-1).
        var worldHitPos = transform.position + transform.forward * hitDist;
        FireFromLocalPos(Vector3.zero, Quaternion.identity, worldHitPos, -1f * transform.forward);
    }

    public void FireFromLocalPosNoHit(Vector3 localFirePos, Quaternion localFireRotation, Vector3 worldHitParticlePos) {
        gameObject.SetActive(true);
        fire.transform.localPosition = localFirePos;
        fire.transform.localRotation = localFireRotation;
        hitPos = worldHitParticlePos;
        hit.transform.position = hitPos;
        fire.Replay();
        // The hit effect stays off, though its position is still set for code that reads the end
        // point; hitRot keeps its previous value.
        hit.gameObject.SetActive(false);
        FireAndHitParticleSystemsStarted();
    }

    public void FireFromLocalPos(Vector3 localFirePos, Quaternion localFireRotation, Vector3 worldHitParticlePos, Vector3 worldHitParticleNormal)
    {
        gameObject.SetActive(true);
        fire.transform.localPosition = localFirePos;
        fire.transform.localRotation = localFireRotation;
        hitPos = worldHitParticlePos;
        hitRot = Quaternion.LookRotation(worldHitParticleNormal);
        hit.transform.position = hitPos;
        hit.transform.rotation = hitRot;
        fire.Replay();
        hit.Replay();
        FireAndHitParticleSystemsStarted();
    }

    protected virtual void FireAndHitParticleSystemsStarted()
    {
    }

    private void Update()
    {
        if (hit.gameObject.activeSelf)
        {
            hit.transform.position = hitPos;
            hit.transform.rotation = hitRot;
        }
        else if (!fire.gameObject.activeSelf)
        {
            if (autoDestroy)
            {
                Destroy(this.gameObject);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }
}
