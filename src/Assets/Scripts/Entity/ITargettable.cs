using UnityEngine;

// Anything that can be aimed at and damaged: agents and structures.
public interface ITargettable
{
	GameObject gameObject { get; }
	Transform transform { get; }
	string GUID { get; }
	TargettableType targettableType { get; }
	bool isDamagable { get; }
	float hp { get; }
	float maxHP { get; }
	GameEntity GetEntity();
	Actor GetOwner();
	string GetUnitID();
	float GetScoreValue();
	int GetCoinValue();
	Vector3 GetBullseyePt();
	Collider GetHitBox();
	float GetHitBoxRadius();
	void Damage(GameEntity sender, string skillID, float amount);
}
