/*
 * Teleports a transform to one randomly chosen destination point, optionally snapped onto the
 * NavMesh, and applies that point's rotation.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections.Generic;

public class ActionReposition : EventResponderAction
{
    public int posCount;
    public Transform transformToMove;
    public List<RepositionerPoint> destinations = new List<RepositionerPoint>() { RepositionerPoint.zero };
    public bool groundToNavMesh = true;

    public override void Act(ref EntityEventArgs args)
    {
        if (transformToMove == null || destinations == null || destinations.Count <= 0)
        {
            return;
        }

        // The int overload excludes the upper bound, so with 3 destinations the index is 0, 1 or
        // 2.
        int index = Random.Range(0, destinations.Count);
        if (groundToNavMesh)
        {
            Vector3 pos = destinations[index].position;
            NavMeshHit hit;
            // Looks for the nearest NavMesh point within 50 units in any area. If none is found,
            // the raw destination is used unchanged.
            if (NavMesh.SamplePosition(pos, out hit, 50, NavMesh.AllAreas))
            {
                transformToMove.position = hit.position;
            }
            else
            {
                transformToMove.position = destinations[index].position;
            }
        }
        else
        {
            transformToMove.position = destinations[index].position;
        }
        // Rotation is applied on every path, built from the destination's Euler angles.
        transformToMove.rotation = Quaternion.Euler(destinations[index].rotation);
    }
}
