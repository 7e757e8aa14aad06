/*
 * Base action for path-following nodes. Start merges the WaypointManager's paths and the paths
 * array into one list. Subclasses then call NearPathManager to pick a path close to self and
 * NearWaypointIndex to choose which end to start from. Update here succeeds at once, and the
 * subclasses shown replace it.
 */
using System.Collections.Generic;
using UnityEngine;
using BehaviourMachine;
using BehaviourMachine.Project;
using System;
using SWS;

namespace BehaviourMachine.Project
{
    public class PathActionBase : ActionNode {

        public PathManager[] paths;
        public WaypointManager waypointManager;
        public float searchWaypointRange;

        List<PathManager> pathList;

        public override void Reset()
        {
            searchWaypointRange = 1f;
            paths = null;
            waypointManager = null;
        }

        public override void Start()
        {
            // paths.Length is read without a check, so paths must be assigned before Start.
            int count = paths.Length;
            if (waypointManager) count += waypointManager.Paths.Count;

            pathList = new List<PathManager> (count);
            // Manager paths come first, then the array entries. Duplicates are kept.
            if (waypointManager) foreach (var item in waypointManager.Paths.Values) pathList.Add (item);
            if (paths.Length > 0) pathList.AddRange (paths);

            if (pathList.Count == 0)
            {
                Debug.Log ("Not path");
                return;
            }
        }

        public override Status Update () {
            return Status.Success;
        }

        public PathManager NearPathManager ()
        {
            Vector3 pos = self.transform.position;

            List<PathManager> nearList = new List<PathManager> (pathList.Count);

            float minDistance = 10000f;

            for (var i = 0; i < pathList.Count; i++)
            {
                PathManager path = pathList [i];
                var points = path.GetPathPoints (false);

                // Each path is scored by its point nearest to self, capped at 10000.
                float min = 10000f;
                for (var j = 0; j < points.Length; j++)
                {
                    var nodePos = points [j];
                    var distance = Vector3.Distance (nodePos, pos);
                    if (distance < min) min = distance;
                }

                // A path closer than the current best by more than searchWaypointRange becomes the
                // only candidate. A path within that range of the best joins as a tie without
                // changing the best. Example with range 1: A at 5 gives [A]; B at 5.5 joins it; C
                // at 3 replaces both, since 3 + 1 < 5.
                if (min + searchWaypointRange < minDistance)
                {
                    minDistance = min;
                    nearList.Clear ();
                    nearList.Add (path);
                }
                else if (min < minDistance + searchWaypointRange)
                {
                    nearList.Add (path);
                }
            }

            // Ties are broken at random.
            return nearList [UnityEngine.Random.Range (0, nearList.Count)];
        }

        public int NearWaypointIndex (PathManager pathManager)
        {
            Vector3 pos = self.transform.position;

            // Paths with 0 or 1 waypoint always start at index 0.
            if (pathManager.GetWaypointCount () < 2) return 0;

            Vector3 start = pathManager.GetWaypoint (0).position;
            Vector3 end = pathManager.GetWaypoint (pathManager.GetWaypointCount () - 1).position;

            // Equal distances pick the last index.
            if (Vector3.Distance (start, pos) < Vector3.Distance (end, pos)) return 0;
            else return pathManager.GetWaypointCount () - 1;
        }
    }

}
