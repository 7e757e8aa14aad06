/*
 * Component holding a GameEntity reference for code that reaches this GameObject.
 */
using UnityEngine;

public class ColliderEntityReference : MonoBehaviour {
	public GameEntity entity;
}
