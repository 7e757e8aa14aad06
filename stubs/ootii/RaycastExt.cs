// Stand-in for ootii's geometry helpers (com.ootii.Geometry): RaycastExt.SafeRaycast, a raycast that skips the given transforms.
using System.Collections.Generic;
using UnityEngine;

namespace com.ootii.Geometry
{
	public static class RaycastExt
	{
		public static bool SafeRaycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask, Transform ignore, List<Transform> ignoreList, bool ignoreTriggers, bool debug)
		{
			foreach (RaycastHit hit in Physics.RaycastAll(new Ray(origin, direction), distance, layerMask, ignoreTriggers ? QueryTriggerInteraction.Ignore : QueryTriggerInteraction.Collide))
			{
				Transform t = hit.collider.transform;
				if ((ignore != null && t.IsChildOf(ignore)) || (ignoreList != null && ignoreList.Exists(i => t.IsChildOf(i)))) continue;
				hitInfo = hit;
				return true;
			}
			hitInfo = default(RaycastHit);
			return false;
		}
	}
}
