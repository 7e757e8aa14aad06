/*
 * Component holding an Agent reference, so whatever finds this GameObject reaches it.
 */
using UnityEngine;

public class ColliderAgentReference : MonoBehaviour {
	public Agent agent;
}
