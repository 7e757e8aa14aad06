/*
 * Moves an entity to one local transform picked at random from a stored list, once, when it
 * starts.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public partial class RepositionerPoint
{
    /// <summary>
    /// A new point at the origin with no rotation and unit scale, so the default list starts with
    /// one usable entry.
    /// </summary>
    public static RepositionerPoint zero { get { return new RepositionerPoint() { localScale = Vector3.one }; } }
    public bool editorFlag;
    public Vector3 position;
    public Vector3 rotation;
    public Vector3 localScale;

    public RepositionerPoint()
    {
        localScale = Vector3.one;
    }
}


public class EntityRepositioner : GameEntity
{
    public int posCount;

    public List<RepositionerPoint> positions = new List<RepositionerPoint>() { RepositionerPoint.zero };

    bool jobsDone = false;

    protected override void Start()
    {
        base.Start();

        if (!jobsDone)
        {
            jobsDone = true;

            // Integer Random.Range excludes its upper bound, so posIx is a valid index as long as
            // positions has at least one entry.
            int posIx = Random.Range(0, positions.Count);

            transform.localPosition = positions[posIx].position;
            transform.localRotation = Quaternion.Euler(positions[posIx].rotation);
            transform.localScale = positions[posIx].localScale;
        }
    }
}
