/*
 * Turns taps and drags over the game view into attacks by the local player's current tap-to-fire
 * weapon. Pointer down and drag feed ProcessPos, which adds one enemy per call to the shared
 * chainFireTargets list, either the one under the finger or the best-aligned one ahead of the ray.
 * Pointer up fires the weapon at the collected list and clears it, while a click fires at once at
 * a tapped enemy or at the ground point hit. Update draws a single lock-on reticle or one combo
 * reticle per queued target, and the entity-destroy handler removes entities about to be destroyed
 * from the list.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TapToAttackControl : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IPointerClickHandler
{
    public Camera mainUICamera;
    /// <summary>
    /// Update indexes this array by position in chainFireTargets, so it needs at least as many
    /// entries as the weapon's maxChainTargets allows.
    /// </summary>
    public Transform[] comboReticles;
    public Transform lockOnReticle;

    public LayerMask tappableLayerMask;

    private Camera mainGameCamera;

    private bool showLockOnReticle;

    /// <summary>
    /// Set by the first ProcessPos of a press and cleared in OnPointerUp; while false, ProcessPos
    /// drops stale targets and Update shows the weapon's own lock-on instead of chain reticles.
    /// </summary>
    private bool fingerdown;

    private ListITargettable chainFireTargets;

    private Plane[] testPlanes;
    /// <summary>
    /// Rotations applied to the ray's flattened direction to build wedge planes; entries 0 and 1
    /// turn it 80 degrees either way about the vertical axis.
    /// </summary>
    private readonly Quaternion[] testPlaneRotations = {
                                                    Quaternion.Euler(0, -80, 0),
                                                    Quaternion.Euler(0, 80, 0),
                                                    Quaternion.Euler(0, 0, -50),
                                                    Quaternion.Euler(0, 0, 50),
                                                    Quaternion.Euler(-50, 0, 0),
                                                    Quaternion.Euler(50, 0, 0)
                                                };

    public TapToAttackControl()
    {
        chainFireTargets = new ListITargettable(10);
    }

    void Start()
    {
        EntityEvents.OnEntityWillDestroy += OnEntityWillDestroy;
    }

    void OnDestroy()
    {
        EntityEvents.OnEntityWillDestroy -= OnEntityWillDestroy;
    }

    /// <summary>
    /// Walks backwards so RemoveAt does not shift entries still to be visited, and matches by
    /// entity because the sender is the GameEntity being destroyed.
    /// </summary>
    private void OnEntityWillDestroy(object sender, EntityEventArgs args)
    {
        for (var i = chainFireTargets.Count - 1; i >= 0; i--)
        {
            if (chainFireTargets[i].GetEntity() == (GameEntity)sender)
            {
                chainFireTargets.RemoveAt(i);
            }
        }
        // Clearing the flag on an empty list keeps Update from reading chainFireTargets[0].
        if (chainFireTargets.Count == 0) showLockOnReticle = false;
    }

    /// <summary>
    /// A click raycasts once, up to 100 units against tappableLayerMask; a valid enemy is queued as
    /// a direct tap, the whole list is fired immediately with the second argument true, and the
    /// list is cleared.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        var player = (AgentTank)Stage.instance.localHumanActor.mainAgent;
        if (player == null) return;

        var ray = mainGameCamera.ScreenPointToRay(eventData.position);
        RaycastHit hitInfo;
        const float maxRayDistance = 100f;
        if (Physics.Raycast(ray, out hitInfo, maxRayDistance, tappableLayerMask))
        {
            // special case for skills that do not target other enemy

            if (player.CurrentTapToFireWpn.SkillGroupID == "0045time_bomb" || player.CurrentTapToFireWpn.SkillGroupID == "0029artillery_strike")
            {
                player.CurrentTapToFireWpn.FireAtNonTarget(hitInfo.point);
                return;
            }

            // Check if hit something that is a valid entity we can damage
            ITargettable targettable = null;
            // The rigidbody's component is preferred so a hit on a child collider of a compound
            // body resolves to the ITargettable on the body that owns it.
            if (hitInfo.rigidbody != null)
                targettable = hitInfo.rigidbody.GetComponent<ITargettable>();
            else
                targettable = hitInfo.collider.GetComponent<ITargettable>();

            if (targettable != null)
            {
                // Same eligibility rule as ProcessPos: alive, not a tank, damagable, and owned by
                // someone other than the player.
                if (targettable.hp > 0 && targettable.targettableType != TargettableType.Tank &&
                    targettable.isDamagable && targettable.GetOwner() != player.owner)
                {
                    AddChainFireTarget(targettable, true);
                    player.CurrentTapToFireWpn.ChainFireTargets(chainFireTargets.ToArray(), true);
                    ClearTapToFireTargets();
                }
            }
            else
            {
                // A hit on anything without ITargettable, such as terrain, becomes a shot at the
                // hit point.
                player.CurrentTapToFireWpn.FireAtNonTarget(hitInfo.point);
            }
        }
    }

    public void OnDrag(PointerEventData data)
    {
        if (GetMainGameCamera())
        {
            ProcessPos(data.position);
        }
    }

    public void OnPointerUp(PointerEventData data)
    {
        var player = (AgentTank)Stage.instance.localHumanActor.mainAgent;
        if (player == null) return;

        // Fires whatever the press collected; the second argument is true only when exactly one
        // target was queued.
        player.CurrentTapToFireWpn.ChainFireTargets(chainFireTargets.ToArray(), chainFireTargets.Count == 1);
        ClearTapToFireTargets();

        fingerdown = false;
        lockOnReticle.gameObject.SetActive(false);
        for (var i = 0; i < comboReticles.Length; i++)
        {
            comboReticles[i].gameObject.SetActive(false);
        }
    }

    public void OnPointerDown(PointerEventData data)
    {
        if (GetMainGameCamera())
        {
            ProcessPos(data.position);
        }
    }

    /// <summary>
    /// Lazily caches the stage's game camera and returns false while no Stage or camera exists, so
    /// pointer handlers do nothing until then; Update also waits on this cache, so reticles appear
    /// only after the first pointer down or drag.
    /// </summary>
    private bool GetMainGameCamera()
    {
        if (mainGameCamera != null) return true;
        mainGameCamera = Stage.instance == null ? null : Stage.instance.gameCamera;
        return mainGameCamera != null;
    }

    /// <summary>
    /// A weapon that cannot chain takes one target; one that can takes up to maxChainTargets, so
    /// with a limit of 3 and 3 queued this returns false and ProcessPos does no raycast or search.
    /// </summary>
    private bool CanAddMoreChainFireTargets()
    {
        var player = (AgentTank)Stage.instance.localHumanActor.mainAgent;
        if (!player.CurrentTapToFireWpn.CanChain)
        {
            return chainFireTargets.Count == 0;
        }

        return chainFireTargets.Count < player.CurrentTapToFireWpn.maxChainTargets;
    }

    private void AddChainFireTarget(ITargettable target, bool directTap = false)
    {
        const bool directTapShowsReticle = true;
        var player = (AgentTank)Stage.instance.localHumanActor.mainAgent;

        // The flag is recomputed on every add: it is true only when the first target of a press
        // came from a direct hit, so any second add, or an auto-picked first target, switches
        // Update to combo reticles.
        showLockOnReticle = chainFireTargets.Count == 0 && directTap == directTapShowsReticle;

        // Duplicates are rejected by reference here, so dragging across an already queued target
        // does not add it twice.
        if ((chainFireTargets.Count < player.CurrentTapToFireWpn.maxChainTargets) && !chainFireTargets.Contains(target))
        {
            chainFireTargets.Add(target);
        }

    }


    private void ClearTapToFireTargets()
    {
        showLockOnReticle = false;

        chainFireTargets.Clear();
    }

    private bool TargettableEntityInList(ITargettable target)
    {
        for (var i = 0; i < chainFireTargets.Count; i++)
        {
            if (chainFireTargets[i].GetEntity() == target.GetEntity()) return true;
        }

        return false;
    }


    /// <summary>
    /// Each call adds at most one target: a direct raycast hit wins, and only when there is none
    /// does the angular search below run.
    /// </summary>
    private void ProcessPos(Vector2 screenPos)
    {
        if (Stage.instance.localHumanActor == null || Stage.instance.localHumanActor.mainAgent == null)
            return;

        // The first event of a new press discards targets left over from an earlier press.
        if (!fingerdown)
        {
            ClearTapToFireTargets();
        }
        fingerdown = true;

        var playerTank = ((AgentTank)Stage.instance.localHumanActor.mainAgent);
        if (CanAddMoreChainFireTargets())
        {
            // first cast a ray and see if it hit directly on a target. If so, use that.
            var ray = mainGameCamera.ScreenPointToRay(screenPos);
            const float maxRayDistance = 100f;
            RaycastHit rayHitInfo;
            if (Physics.Raycast(ray, out rayHitInfo, maxRayDistance, tappableLayerMask))
            {
                ITargettable targettable = null;
                if (rayHitInfo.rigidbody != null)
                    targettable = rayHitInfo.rigidbody.GetComponent<ITargettable>();
                else
                    targettable = rayHitInfo.collider.GetComponent<ITargettable>();

                if (targettable != null && targettable.hp > 0 && targettable.targettableType != TargettableType.Tank &&
                    targettable.isDamagable && targettable.GetOwner() != playerTank.owner)
                {
                    AddChainFireTarget(targettable, true);
                    return;
                }
            }

            // find target that is "best"
            ITargettable autoTargetChainTarget = null;
            // -1 is the lowest dot product of two unit vectors, so the first eligible candidate
            // above it is taken and later ones replace it only when closer in angle to the
            // finger's ray.
            var bestDot = -1f;
            var allITargettables = Stage.instance.GetAllITargettables();
            foreach (var targettable in allITargettables)
            {
                if (targettable.hp <= 0 || !targettable.isDamagable ||
                    targettable.GetOwner() == playerTank.owner)
                {
                    continue;
                }

                if (targettable.targettableType == TargettableType.Tank)
                    continue;

                if (TargettableEntityInList(targettable)) continue;

                // Range is measured from the player tank, not the camera, and compared squared
                // against 100 squared; the test box is a cube around the bullseye with side twice
                // the hit box radius.
                float squareDist = Vector3.SqrMagnitude(playerTank.transform.position - targettable.transform.position);
                if (squareDist < maxRayDistance * maxRayDistance &&
                    IsObjectInDirectionOfRay(ray, new Bounds(targettable.GetBullseyePt(),
                                Vector3.one * targettable.GetHitBoxRadius() * 2)))
                {
                    float dot = Vector3.Dot(ray.direction,
                        (targettable.transform.position - ray.origin).normalized);
                    if (dot > bestDot)
                    {
                        bestDot = dot;
                        autoTargetChainTarget = targettable;
                    }
                }
            }

            if (autoTargetChainTarget != null)
            {
                AddChainFireTarget(autoTargetChainTarget, false);
            }
        }
    }

    /// <summary>
    /// Both planes pass through the ray origin with horizontal normals rotated 80 degrees from the
    /// flattened ray direction, so their shared positive side is a wedge about 10 degrees either
    /// side of the ray horizontally and unbounded vertically; TestPlanesAABB accepts boxes inside
    /// or crossing it.
    /// </summary>
    private bool IsObjectInDirectionOfRay(Ray r, Bounds testBounds)
    {
        // The array is allocated on first use and reused on later calls.
        if (testPlanes == null) testPlanes = new Plane[2];
        testPlanes[0] = new Plane(testPlaneRotations[0] * new Vector3(r.direction.x, 0, r.direction.z), r.origin);
        testPlanes[1] = new Plane(testPlaneRotations[1] * new Vector3(r.direction.x, 0, r.direction.z), r.origin);
        return GeometryUtility.TestPlanesAABB(testPlanes, testBounds);
    }

    /// <summary>
    /// With no finger down it tracks the weapon's locked-on target, if the skill supports lock-on,
    /// and otherwise hides the lock-on reticle; during a press it shows either the lock-on reticle
    /// on the first target or one combo reticle per target.
    /// </summary>
    void Update()
    {
        if (mainGameCamera == null)
            return;

        if (Stage.instance.localHumanActor == null || Stage.instance.localHumanActor.mainAgent == null)
            return;

        if (!fingerdown)
        {
            var player = (AgentTank)Stage.instance.localHumanActor.mainAgent;
            var skill = player.CurrentTapToFireWpn;
            if (skill != null && skill.canLockOn)
            {
                var lockOnTarget = skill.GetLockedOnTarget();
                if (lockOnTarget != null)
                {
                    PutReticleAtTargetPt(mainGameCamera, mainUICamera, lockOnReticle, lockOnTarget.GetBullseyePt());
                    return;
                }
            }
            if (lockOnReticle.gameObject.activeSelf) lockOnReticle.gameObject.SetActive(false);
            return;
        }

        if (showLockOnReticle)
        {
            // chainFireTargets[0] exists here because the flag is set only when a target is added
            // and is cleared whenever the list is emptied.
            PutReticleAtTargetPt(mainGameCamera, mainUICamera, lockOnReticle, chainFireTargets[0].GetBullseyePt());

            for (var i = 0; i < comboReticles.Length; i++)
            {
                comboReticles[i].gameObject.SetActive(false);
            }
        }
        else
        {
            lockOnReticle.gameObject.SetActive(false);

            for (var i = 0; i < chainFireTargets.Count; i++)
            {
                PutReticleAtTargetPt(mainGameCamera, mainUICamera, comboReticles[i], chainFireTargets[i].GetBullseyePt());
            }

            // Combo reticles beyond the current target count are hidden so none are left over from
            // earlier frames.
            for (var i = chainFireTargets.Count; i < comboReticles.Length; i++)
            {
                comboReticles[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// WorldToScreenPoint's z is the distance from the game camera, so the converted point lands at
    /// that depth in front of the UI camera; zeroing the local z puts the reticle back on its
    /// parent's plane.
    /// </summary>
    static void PutReticleAtTargetPt(Camera gameCam, Camera UICam, Transform reticle, Vector3 firePos)
    {
        // where is the 3d object on the screen?
        var playerScreenPos = gameCam.WorldToScreenPoint(firePos);
        // where is 2d equivalent of that point in 3d space 
        var reticlePos = UICam.ScreenToWorldPoint(playerScreenPos);
        // change "local position" to match the world position
        reticle.position = reticlePos;
        var newLoc = reticle.localPosition;
        // snap z back to match UI display plane
        newLoc.z = 0;
        reticle.localPosition = newLoc;
        reticle.gameObject.SetActive(true);
    }
}
