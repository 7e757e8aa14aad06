/*
 * On a collision or trigger contact the projectile damages each targettable object within 10 units
 * of its position, then spawns brokenObject if set and hides itself. Damage is credited with
 * Configure's values, the entity looked up by firedByGUID, the skill name and power, so Configure
 * must run before a hit for the damage to be attributed. Colliders are grouped by their attached
 * rigidbody, so one body with several colliders is damaged once.
 */
using UnityEngine;

public class ArtilleryDamager : MonoBehaviour {
	public GameObject brokenObject;

	protected Collider thisCollider;
	MeshRenderer[] thisRenderer;

	protected string firedByGUID;
	protected string firedBySkill;
	protected bool canDamage;
	protected float nextDmgTick;
	protected bool effectGo;
	public float power = 0.0f;
	Rigidbody thisRigidbody;
	Light thisLight;

	void Awake() {
		gameObject.layer = 15;						//Projectile Layer
		thisRigidbody = GetComponent<Rigidbody>();
		thisLight = GetComponentInChildren<Light>();
		thisCollider = GetComponent<Collider>();
		thisRenderer = GetComponents<MeshRenderer>();
		if (thisRenderer.Length == 0) thisRenderer = GetComponentsInChildren<MeshRenderer>();
	}

	public virtual void Configure(string firedByGUID, string firedBySkill, float power) {
		this.firedByGUID = firedByGUID;
		this.firedBySkill = firedBySkill;
		this.power = power;
	}

	void OnCollisionEnter(Collision collision) {
		Explode(transform.position, 10.0f);
		OnHitObj();
	}
	
	void OnTriggerEnter(Collider collision) {
		Explode(transform.position, 10.0f);
		OnHitObj();
	}
	
	void Explode(Vector3 center, float radius) {
		Collider[] colliders = Physics.OverlapSphere(center, radius);
		System.Collections.Generic.List<GameObject> hurt = new System.Collections.Generic.List<GameObject>(); // a target with several colliders is hurt once
		for (int i = 0; i < colliders.Length; i++)
		{
			GameObject go = (colliders[i].attachedRigidbody != null) ? colliders[i].attachedRigidbody.gameObject : colliders[i].gameObject;
			if (hurt.Contains(go)) continue;
			hurt.Add(go);
			DoDamage(go);
		}
	}
	
	void DoDamage(GameObject hitObj) {
		ITargettable target = hitObj.GetComponent<ITargettable>();
		if (target != null)
		{
			target.Damage(GameEntity.EntityWithGUID(firedByGUID), firedBySkill, power);
		}
	}

	protected virtual void OnHitObj() {
		if (brokenObject != null)
		{
			// Composing with the prefab's own rotation keeps the prefab's authored orientation
			// relative to the projectile.
			Instantiate(brokenObject, transform.position, transform.rotation * brokenObject.transform.rotation);
		}
		HideAndDestroyProjectile();
	}

	public void HideAndDestroyProjectile() {
		foreach (MeshRenderer rend in thisRenderer)
		{
			rend.enabled = false;
		}
		if (thisLight)
		{
			thisLight.enabled = false;
		}
		if (thisRigidbody)
		{
			thisRigidbody.velocity = Vector3.zero;
		}
		if (thisCollider)
		{
			// Disabling the collider stops later contacts from exploding again during the 0.5 s
			// before destruction.
			thisCollider.enabled = false;
		}
		if (!string.IsNullOrEmpty(firedByGUID))
		{
			Destroy(gameObject, 0.5f);
		}
	}
}
