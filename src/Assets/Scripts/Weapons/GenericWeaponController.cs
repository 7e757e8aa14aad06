/*
 * Fires a weapon for an owning entity. A Fire call that passes the ready check starts one
 * coroutine that raises events and sets animator triggers, then waits out the charge-up and
 * animation-sync delays. It then runs the firing routine chosen by firingBehavior, plays a sound
 * and waits out the reload. The three wait steps share timeUntilReady, which isReady reads to
 * block a new shot mid-cycle. Firing needs the per-fire-point child nodes built by Start (auto
 * mode) or Initialize; each routine spawns effects or bullets at those nodes, or damages targets
 * directly through the owner.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//	This startsub-component is meant to be attached to an entity.
//	It handles "firing" its weapon at a target.
public class GenericWeaponController : MonoBehaviour, IWeaponController {
	
	/// <summary>
	/// Picks which DoFire routine DoWaitFireThenReload runs; Lightning and InstantRaycast share the
	/// raycast routine and differ only when the ray misses.
	/// </summary>
	public enum GenericWeaponFireBehavior {
		AlwaysHit, AOE, BulletOrBomb, Ballistic, BallisticGuided, Lightning, InstantRaycast
	}
	
	//	========================================
	//	***Inspector params***
	//	========================================

	//	Refers to our entity owner, who hold this component as a sub-component
	public IDamager owner;
	
	[Header("Basic options")]
	[Tooltip("Imagine a ray cast out of the firing point. How far out on that ray should we fire from?")]
	public float spawnOffset = 0f;
	[Tooltip("Most important option. Changes how the weapon fires.")]
	public GenericWeaponFireBehavior firingBehavior = GenericWeaponFireBehavior.AlwaysHit;
	public WeaponSFX WeaponSound;
	[Tooltip("Defines the source of the damage that this weapon does.")]
	public string initialSkillID;
	/// <summary>
	/// Cache behind SourceSkill; filled by Awake, by Initialize, or lazily on first SourceSkill
	/// read.
	/// </summary>
	private SkillData _sourceSkill = null;
	[Tooltip("How much damage each attack from this weapon does")]
	public float power = 0f;

	[Header("Timing options")]
	[Tooltip("When 'Fire()' is called, how much time should we wait for a 'charge-up'?")]
	public float chargeupTimeDelay = 0f;
	[Tooltip("After the charge-up wait duration, how much longer should we wait before actually firing?")]
	public float animationSyncDelay = 0f;
	[Tooltip("After the animator starts playing the attack animation, but before the attack 'fires', should the owning entity be allowed to move?")]
	public bool allowMovementDuringSyncDelay = true;
	[Tooltip("After 'firing', how long do we wait before we can fire again? Note: chargeupTimeDelay + animationSyncDelay + reloadTime should be >= animation duration")]
	public float reloadTime = 1f;
	[System.NonSerialized]	//	this can't be set in the inspector, but might get set at runtime
	public float timeUntilReady = 0f;
	public bool isReady {
		get {
			// Fire returns early whenever this is false, so a second call mid-cycle is dropped,
			// not queued.
			return (timeUntilReady <= 0f);
		}
	}
	
	[Header("Bullet etc. configurations")]
	public WeaponFirePoint[] firePoints;
	/// <summary>
	/// Index-aligned with firePoints; each entry is a child transform created under the matching
	/// fire point, and stays null where that fire point has no transform.
	/// </summary>
	protected Transform[] firePointsNode;	//	this is generated at runtime to store list of transform
	
	[Header("What to actually shoot out (if applicable)")]
	public string bulletPrefab;
	[Header("An object that shows some effect at the firing point. Instant Raycast + Lightning type expects an InstantBulletParticlePair")]
	public GameObject firePrefab;

	//	for instant raycast
	private static RaycastHit[] nonAllocRCHResult = new RaycastHit[3];	//	used to compute whether any non-owner stuff is in front of ray
	[Header("Instant Raycast type properties")]
	public float instant_maxRange = 500f;
	public LayerMask instant_hitLayerMask;	
	public bool instant_showFireEffectEvenOnMiss = false;
	
	//	for dot weapon
	[Header("Add Dot Damage To Melee")]
	public bool ApplyDotOnMelee;
	public float StunTime = 1f;
	public GameObject DOTDamager;
	public float DOTDuration;
	
	
	[Header("Add Stun To Melee")]
	public bool ApplyStunOnMelee;
	
	[Header("Ignore colliders (for bullets, raycasts, so we down hit owner of this wpn)")]
	public Collider[] ignoreColliders;

	//	public event method
	public event EntityEvent onChargeUpStart;
	/// <summary>
	/// The four cycle events fire in this order: charge-up start, anim-sync start, reload start,
	/// reload finish; the raycast hit/miss events fire during the shot itself.
	/// </summary>
	public event EntityEvent onFireAnimSyncStart;
	public event EntityEvent onReloadStart;
	public event EntityEvent onReloadFinish;
	public event EntityEvent onInstantRaycastMiss;
	public event EntityEvent onInstantRaycastHit;

	public SkillData SourceSkill {
		get {
			if (_sourceSkill == null) {
				// Looked up only while the cache is still null, so once a skill is found later
				// reads skip the database.
				_sourceSkill = UnitSettingsDatabase.instance.GetSkill(initialSkillID);
			}
			if (_sourceSkill == null) {
				// Logs on every read for as long as the lookup keeps returning null, and the null
				// is still returned.
				Debug.LogError("sourceSkillID on this TankWeaponController is misconfigured! "+this.gameObject.name);
			}
			return _sourceSkill;
		}
	}
	public GameEntity ownerEntity {
		get {
			return owner.GetEntity();
		}
	}
	
	
	private AudioSource audioSource;
	private WeaponSoundList soundList;
	
	void Awake() {		
		// In auto mode the skill comes from initialSkillID and a missing owner is taken from an
		// IDamager on this GameObject; ownerTank ends up null when that owner is not an AgentTank.
		if (autoInitializeFromProperties) {
			if (!string.IsNullOrEmpty(initialSkillID)) {
				_sourceSkill = UnitSettingsDatabase.instance.GetSkill(initialSkillID);
			}
			if (owner == null) {
				owner = GetComponent<IDamager>();
				ownerTank = (owner as AgentTank);
			}
		}
		if (this.GetComponent<AudioSource>() != null) {
			audioSource = this.GetComponent<AudioSource>();	
		} 
		else
		{
			// A weapon without an AudioSource gets one set for full 3D sound with linear falloff
			// to 50 units, routed to the SoundEffect mixer group when a MixerController exists.
			this.gameObject.AddComponent<AudioSource>();
			audioSource = this.GetComponent<AudioSource>();	
			if (FindObjectOfType<MixerController>() != null) {
				audioSource.outputAudioMixerGroup = FindObjectOfType<MixerController>().SoundEffect;
			}
			
			audioSource.spatialBlend = 1f;
			audioSource.rolloffMode = AudioRolloffMode.Linear;
			audioSource.maxDistance = 50f;		
		}
	}
	
	protected virtual void Start () {
		// PlaySound reads soundList, so a scene without a WeaponSoundList only logs here.
		if (FindObjectOfType<WeaponSoundList>() != null) {
			soundList = FindObjectOfType<WeaponSoundList>();
		} 
		else
		{
			Debug.LogError("no WeaponSoundList found\n");
		}
		
		if (autoInitializeFromProperties) {
			// Fire points are turned into nodes only in auto mode; otherwise Initialize must do it
			// before Fire will run.
			firePointsNode = new Transform[firePoints.Length];
			for (int i=0; i<firePoints.Length; i++) {
				WeaponFirePoint fp = firePoints[i];
				if (fp.transform != null) {
					// A fresh child is placed at the fire point's exact pose, so effects later
					// parented to it follow the fire point as it moves.
					GameObject cog = new GameObject("firePoint");
					cog.transform.position = fp.transform.position;
					cog.transform.rotation = fp.transform.rotation;
					cog.transform.parent = fp.transform;
					this.firePointsNode[i] = cog.transform;
				}
			}
		}
	}
	
	/// <summary>
	/// Chooses setup path: true uses inspector values in Awake and Start and makes Initialize a
	/// no-op; false leaves owner, skill and nodes to Initialize.
	/// </summary>
	public bool autoInitializeFromProperties = true;
	public virtual void Initialize(IDamager owner, SkillData skill, WeaponFirePoint[] newFirePoints) {
		if (autoInitializeFromProperties) {
			return;
		}
		this.owner = owner;
		ownerTank = (owner as AgentTank);
		this._sourceSkill = skill;
		// A null newFirePoints keeps the inspector array; either way nodes are rebuilt, and each
		// call adds another set of child objects.
		if (newFirePoints != null) {
			this.firePoints = newFirePoints;
		}
		firePointsNode = new Transform[firePoints.Length];
		for (int i=0; i<firePoints.Length; i++) {
			WeaponFirePoint fp = firePoints[i];
			if (fp.transform != null) {
				GameObject cog = new GameObject("firePoint");
				cog.transform.position = fp.transform.position;
				cog.transform.rotation = fp.transform.rotation;
				cog.transform.parent = fp.transform;
				this.firePointsNode[i] = cog.transform;
			}
		}
	}

	//	********************
	//	Play SFX based on weapontype
	//	********************
	private void PlaySound(WeaponSFX sfx) 
	{
		
	// Maps the configured sound to a clip list from WeaponSoundList and plays one clip from it;
	// unlisted values play nothing.
	switch (sfx) {
		case WeaponSFX.AttackFire:
			PlayRandom(soundList.AttackFire);
			break;
		
		case WeaponSFX.AttackIce:
			PlayRandom(soundList.AttackIce);
			break;
		
		case WeaponSFX.AttackLightning:
			PlayRandom(soundList.AttackLightning);
			break;
			
		case WeaponSFX.AttackMelee:
				// Melee sound depends on insect size, defaulting to Normal (medium clips) when no
				// AgentInsect is on this object.
				InsectSizes insectSizes = InsectSizes.Normal; 
				if (this.GetComponent<AgentInsect>() != null)
				{
					insectSizes = this.GetComponent<AgentInsect>().InsectSize;
				}
				
				if (insectSizes == InsectSizes.Small)
				{
					PlayRandom(soundList.AttackMeleeSmall);
				}
				if (insectSizes == InsectSizes.Normal)
				{
					PlayRandom(soundList.AttackMeleeMedium);
				}
				if (insectSizes == InsectSizes.Large)
				{
					PlayRandom(soundList.AttackMeleeLarge);
				}
			break;

		case WeaponSFX.AttackProjectile:
			PlayRandom(soundList.AttackProjectile);
			break;
			
		case WeaponSFX.TankMissle:
			PlayRandom(soundList.TankMissile);
			break;
			
		case WeaponSFX.TankDart:
			PlayRandom(soundList.TankDart);
			break;
			
		case WeaponSFX.Laser:
			PlayRandom(soundList.Laser);
			Debug.Log("Play Laser sound.\n");
			break;

		default :
			break;
	}
}

	//	plays one clip picked at random from the list
	private void PlayRandom(AudioClip[] clips) {
		// The integer overload excludes the upper bound, so three clips give an index of 0, 1 or
		// 2.
		int index = Random.Range(0, clips.Length);
		audioSource.PlayOneShot(clips[index]);
	}

	//********************
	//	Actually called to fire the weapon
		//********************
	public WeaponFirePoint[] GetFirePoints() {
		return this.firePoints;
	}
	
	/// <summary>
	/// Stopping all coroutines ends any running fire cycle at whatever step it reached;
	/// timeUntilReady keeps its current value.
	/// </summary>
	public void OnOwnerDeath() {
		//	disable current fire objects
		this.StopAllCoroutines();
	}
		
	//	the message "Fire" (the CPU tank's Tank_Fire node): SendMessage calls only a method without parameters
	public void Fire() {
		Fire(null);
	}

	public void Fire(ITargettable[] chain = null, Animator animator = null, string chargeUpTrigger = null, string fireTrigger = null) {
		if (!this.isReady) return;
		// Nodes exist only after Start in auto mode or after Initialize otherwise; before that,
		// Fire does nothing.
		if (firePointsNode == null) return;
		
		StartCoroutine( DoWaitFireThenReload( chain, animator, chargeUpTrigger, fireTrigger ) );
	}
	
	/// <summary>
	/// Direct damage at unmodified power to each chain target; a null chain does nothing.
	/// </summary>
	protected IEnumerator DoFire_Default(ITargettable[] chain=null) {
		if (chain == null) {
			yield break;
		}
		for (int i=0; i<chain.Length; i++) {
			this.owner.SendDamage(chain[i], this.SourceSkill.id, this.power);
		}
		yield break;
	}



	//	********************
	//	Wait for charge up, then reload
	//		********************
	private IEnumerator DoWaitFireThenReload(ITargettable[] chain=null, Animator animator=null, string chargeUpTrigger=null, string fireTrigger=null) {
		if (this.onChargeUpStart != null) {
			this.onChargeUpStart(this.ownerEntity, new EntityEventArgs(this.ownerEntity, EFEvent.Other));
		}
		// Each trigger is set only when both an animator and a non-empty trigger name are given,
		// so animation is optional.
		if (animator != null && !string.IsNullOrEmpty(chargeUpTrigger)) {
			animator.SetTrigger(chargeUpTrigger);
		}
		yield return DoChargeUpWait();
		
		if (this.onFireAnimSyncStart != null) {
			// The sync delay is passed in the event args so listeners learn how long the wait
			// before firing will be.
			this.onFireAnimSyncStart(this.ownerEntity, new EntityEventArgs(this.ownerEntity, EFEvent.Other, null, null, 0, animationSyncDelay));
		}
		if (animator != null && !string.IsNullOrEmpty(fireTrigger)) {
			animator.SetTrigger(fireTrigger);
		}
		yield return DoAnimSyncWait();
		
		// Unity's object truth test; a tank owner is told about the shot after both waits and
		// before the firing routine runs.
		if (ownerTank) {
			ownerTank.OnWeaponFire(this);
		}
		
		switch (firingBehavior) {
		case GenericWeaponFireBehavior.AlwaysHit:
			yield return DoFire_AlwaysHit( chain );
			break;
		case GenericWeaponFireBehavior.AOE:
			yield return DoFire_AOE();
			break;
		case GenericWeaponFireBehavior.BulletOrBomb:
			yield return DoFire_BulletOrBomb();
			break;
		case GenericWeaponFireBehavior.Ballistic:
			yield return DoFire_Ballistics( chain );
			break;
		case GenericWeaponFireBehavior.BallisticGuided:
			yield return DoFire_BallisticsGuided( chain );
			break;
		case GenericWeaponFireBehavior.Lightning:
			yield return DoFire_Lightning( chain );
			break;
		case GenericWeaponFireBehavior.InstantRaycast:
			yield return DoFire_InstantRaycast( chain );
			break;
		default:
			yield return DoFire_Default( chain );
			break;
		}
		
		// Sound plays after the firing routine returns and before the reload starts.
		PlaySound(WeaponSound);
		
		if (onReloadStart != null) {
			onReloadStart( ownerEntity, new EntityEventArgs(this.ownerEntity, EFEvent.Other));
		}
		yield return DoReload();
		if (onReloadFinish != null) {
			onReloadFinish( ownerEntity, new EntityEventArgs(this.ownerEntity, EFEvent.Other));
		}
	}
	
	private IEnumerator DoChargeUpWait() {
		// Sets the full remaining cycle, then each frame recomputes it from the charge-up left:
		// charge 0.5, sync 0.2, reload 1 gives 1.7, then about 1.68 after a 0.02 s frame.
		timeUntilReady = chargeupTimeDelay + animationSyncDelay + reloadTime;
		float timeUntilFire = chargeupTimeDelay;
		while (timeUntilFire > 0f) {
			yield return null;
			timeUntilFire -= Time.deltaTime;
			timeUntilReady = timeUntilFire + animationSyncDelay + reloadTime;
		}
		// The last frame can push timeUntilFire below zero, so the value is reset to the exact
		// remainder of the cycle.
		timeUntilReady = animationSyncDelay + reloadTime;
	}
	
	private IEnumerator DoAnimSyncWait() {
		// Same pattern for the sync delay, leaving exactly reloadTime when it ends.
		timeUntilReady = animationSyncDelay + reloadTime;
		float timeUntilFire = animationSyncDelay;
		while (timeUntilFire > 0f) {
			yield return null;
			timeUntilFire -= Time.deltaTime;
			timeUntilReady = timeUntilFire + reloadTime;
		}
		timeUntilReady = reloadTime;
	}
	
	private IEnumerator DoReload() {
		timeUntilReady = reloadTime;
		// Counts down one frame at a time and ends at exactly 0 even if the last frame overshoots.
		while (timeUntilReady > 0f) {
			yield return null;
			timeUntilReady -= Time.deltaTime;
		}
		timeUntilReady = 0;
	}

	//	********************
	//	Firing behaviors
	//	********************
	
	//	always fires the weapon 'slightly forward', directly on the target
	//	examples: melee insect attack, wolf attack, elemental attack
	protected virtual IEnumerator DoFire_AlwaysHit(ITargettable[] chain=null) {
		//	show other stuff
		for (int i=0; i<this.firePointsNode.Length; i++) {
			Transform cog = this.firePointsNode[i];
			// Spawns the optional fire effect at every node, parented so it follows the node; this
			// runs even when there is no chain.
			if (this.firePrefab) {
				GameObject newFirePFXObj = GameObject.Instantiate(this.firePrefab, cog.position, cog.rotation);
				newFirePFXObj.transform.parent = cog;
			}
		}
		if (chain == null) {
			yield break;
		}
		for (int i=0; i<chain.Length; i++) {
			// Damage goes straight through the owner at unmodified power, with optional
			// damage-over-time and stun applied to each target in turn.
			this.owner.SendDamage(chain[i], this.SourceSkill.id, this.power);
			
			if (ApplyDotOnMelee){
				ApplyDOT (chain[i]);
			}
			if (ApplyStunOnMelee){
				Stun (chain[i]);
			}
			
		}
		yield break;
	}
	
	//	fires or drops a bomb at the firing point
	protected virtual IEnumerator DoFire_AOE() {
		for (int i=0; i<this.firePointsNode.Length; i++) {
			Transform cog = this.firePointsNode[i];
			if (this.firePrefab) {
				GameObject newFirePFXObj = GameObject.Instantiate(this.firePrefab, cog.position, cog.rotation);
				newFirePFXObj.transform.parent = cog;
			}
			
			// The spawned entity gets the owner's modified damage from GetModifiedSendDamage,
			// unlike the direct-hit paths that pass raw power to SendDamage.
			if (!string.IsNullOrEmpty(this.bulletPrefab)) {
				//	note: ExplosionFX will deal the damage
				GameEntity.Instantiate( this.bulletPrefab, this.ownerEntity.owner, this.ownerEntity,
					cog.position + cog.forward*this.spawnOffset, cog.rotation, this.ownerEntity.GUID, this.SourceSkill.id, this.owner.GetModifiedSendDamage(this.power), cog.forward );
			}
			// Optional per-fire-point animation, played for each node whether or not a bullet was
			// spawned.
			if (this.firePoints[i].animation !=null){
				this.firePoints[i].animation.Play();
			} 
		}
		yield break;
	}
	
	//	fires the bullet/projectile in the firing point's direction
	protected virtual IEnumerator DoFire_BulletOrBomb() {
		for (int i=0; i<this.firePointsNode.Length; i++) {
			Transform cog = this.firePointsNode[i];
			if (this.firePrefab) {
				GameObject newFirePFXObj = GameObject.Instantiate(this.firePrefab, cog.position, cog.rotation);
				newFirePFXObj.transform.parent = cog;
			}
			
			if (!string.IsNullOrEmpty(this.bulletPrefab)) {
				GameEntity.Instantiate( this.bulletPrefab, this.ownerEntity.owner, this.ownerEntity,
					cog.position + cog.forward*this.spawnOffset, cog.rotation, this.ownerEntity.GUID, this.SourceSkill.id, this.owner.GetModifiedSendDamage(this.power), cog.forward );
			}
			if (this.firePoints[i].animation !=null){
				this.firePoints[i].animation.Play();
			} 
		}
		yield break;
	}

	//	fires the bullet/projectile in an arc towards target positions
	protected virtual IEnumerator DoFire_Ballistics(ITargettable[] chain=null) {
		for (int i=0; i<this.firePointsNode.Length; i++) {
			Transform cog = this.firePointsNode[i];
			if (this.firePrefab) {
				GameObject newFirePFXObj = GameObject.Instantiate(this.firePrefab, cog.position, cog.rotation);
				newFirePFXObj.transform.parent = cog;
			}
			
			// Only the first target in the chain is aimed at; with no targets, only the fire
			// effect and animation run.
			if (!string.IsNullOrEmpty(this.bulletPrefab) && chain != null && chain.Length > 0) {	//	an arc needs a target
				GameEntity.Instantiate( this.bulletPrefab, this.ownerEntity.owner, this.ownerEntity,
					cog.position + cog.forward*this.spawnOffset, cog.rotation, this.ownerEntity.GUID, this.SourceSkill.id, this.owner.GetModifiedSendDamage(this.power), cog.position, chain[0].transform.position );
			}
			if (this.firePoints[i].animation !=null){
				this.firePoints[i].animation.Play();
			} 
		}
		yield break;
	}

	//	fires the bullet/projectile in an arc towards target positions
	protected virtual IEnumerator DoFire_BallisticsGuided(ITargettable[] chain=null) {
		for (int i=0; i<this.firePointsNode.Length; i++) {
			Transform cog = this.firePointsNode[i];
			if (this.firePrefab) {
				GameObject newFirePFXObj = GameObject.Instantiate(this.firePrefab, cog.position, cog.rotation);
				newFirePFXObj.transform.parent = cog;
			}
			
			if (!string.IsNullOrEmpty(this.bulletPrefab) && chain != null && chain.Length > 0) {
				EntityProjectileBallisticGuided newGuidedProjectile = (EntityProjectileBallisticGuided)GameEntity.Instantiate( this.bulletPrefab, this.ownerEntity.owner, this.ownerEntity,
					cog.position + cog.forward*this.spawnOffset, cog.rotation, this.ownerEntity.GUID, this.SourceSkill.id, this.owner.GetModifiedSendDamage(this.power), cog.position, chain[0].transform.position );
					// For an owner that is an AgentInsectClimbing, the projectile's curve is
					// swapped for its first alternative curve when it has one.
					if (this.ownerEntity != null && this.ownerEntity is AgentInsectClimbing && newGuidedProjectile.alternativeCurves!=null && newGuidedProjectile.alternativeCurves.Length>0) {
						newGuidedProjectile.curve = newGuidedProjectile.alternativeCurves[0];
					}
			}
			if (this.firePoints[i].animation !=null){
				this.firePoints[i].animation.Play();
			} 
		}
		yield break;
	}
	
	//	draws a lightning line
	protected virtual IEnumerator DoFire_Lightning(ITargettable[] chain=null) {
		// Same raycast shot; Missed shortens the miss effect for this behavior.
		yield return DoFire_InstantRaycast( chain );
	}
	
	//	fires a raycast instantly (no travel time)
	protected virtual IEnumerator DoFire_InstantRaycast(ITargettable[] chain=null) {
		for (int i=0; i<this.firePointsNode.Length; i++) {
			Transform cog = this.firePointsNode[i];

			//	compute ray
			Vector3 firingPos = cog.position + (cog.forward * this.spawnOffset);
			Vector3 firingDir = cog.forward;
			Ray shootRay = new Ray(firingPos, firingDir);
			
			RaycastHit hitInfo;
			
			//	determine fire prefab to use. if there's no raycast hit, this will go off at the range (above)
			InstantBulletParticlePair newBulletAndFireObj = GameObject.Instantiate(this.firePrefab).GetComponent<InstantBulletParticlePair>();
			newBulletAndFireObj.gameObject.SetActive(false);
			newBulletAndFireObj.transform.SetParent(this.firePointsNode[i]);
			newBulletAndFireObj.transform.localRotation = Quaternion.identity;
			newBulletAndFireObj.transform.localPosition = Vector3.zero;
			
			bool rcResult = Physics.Raycast(shootRay, out hitInfo, this.instant_maxRange, this.instant_hitLayerMask.value);
			ITargettable hitTargettable = null;
			// A collider's attached rigidbody is checked first, so hits on child colliders resolve
			// to the body's ITargettable.
			if (hitInfo.collider != null) {
				if (hitInfo.collider.attachedRigidbody != null) {
					hitTargettable = hitInfo.collider.attachedRigidbody.GetComponent<ITargettable>();
				} else {
					hitTargettable = hitInfo.collider.GetComponent<ITargettable>();
				}
			}
			
			//	if hit owner (or any of his children), hit again (bypassing us)
			//	use raycastnonalloc (unallocating version) to cut down on gc
			if (rcResult && hitTargettable == owner) {
				rcResult = false;
				int num = Physics.RaycastNonAlloc(shootRay, nonAllocRCHResult, this.instant_maxRange, this.instant_hitLayerMask.value);
				// Only the first num slots are sorted; stale entries from earlier casts beyond num
				// are ignored.
				System.Array.Sort(nonAllocRCHResult, 0, num, Comparer<RaycastHit>.Create((a, b) => a.distance.CompareTo(b.distance)));	//	its results come in no order: nearest first
				for (int j=0; j<num; j++) {
					if (nonAllocRCHResult[j].collider.attachedRigidbody != null) {
						hitTargettable = nonAllocRCHResult[j].collider.attachedRigidbody.GetComponent<ITargettable>();
					} else {
						hitTargettable = nonAllocRCHResult[j].collider.GetComponent<ITargettable>();
					}
					if (hitTargettable != owner) {
						//	bypass ourself
						hitInfo = nonAllocRCHResult[j];
						rcResult = true;
						break;
					}
				}
			}
			
			// A hit on a collider without ITargettable still counts as a ray hit: the miss event
			// fires, but the effect is still drawn to the hit point.
			if (rcResult) {
				//	deal with raycast hit
				if (hitTargettable != null) {
					//	instant hit = do damage now
					owner.SendDamage(hitTargettable, this.SourceSkill.id, this.power);
					if (this.onInstantRaycastHit != null) {
						this.onInstantRaycastHit( ownerEntity, new EntityEventArgs( ownerEntity, EFEvent.Other, hitTargettable.GetEntity() ) );
					}
				} else {
					if (this.onInstantRaycastMiss != null) {
						this.onInstantRaycastMiss( ownerEntity, new EntityEventArgs( ownerEntity, EFEvent.Other ) );
					}
				}
				if (this.firePoints[i].animation !=null){
					this.firePoints[i].animation.Play();
				} 
				
				newBulletAndFireObj.FireFromLocalPos(Vector3.zero, Quaternion.identity, hitInfo.point, hitInfo.normal);
			
			} else {
				// On a real miss the effect either runs out to a range-based point or is
				// destroyed, and the miss event fires in both cases.
				if (this.instant_showFireEffectEvenOnMiss) {
					//	display FX that shows where bullet went
					if (this.firePoints[i].animation !=null){
						this.firePoints[i].animation.Play();
					} 
					Missed(newBulletAndFireObj, shootRay);
				} else {
					Destroy(newBulletAndFireObj.gameObject);	//	no effect is shown
				}
				if (this.onInstantRaycastMiss != null) {
					this.onInstantRaycastMiss( ownerEntity, new EntityEventArgs( ownerEntity, EFEvent.Other ) );
				}
			}
		}
		yield break;
	}

	//	contextual action(s) for when a shootRay didn't hit anything
	private void Missed(InstantBulletParticlePair fireObj, Ray shootRay) {
		// Non-lightning misses draw to full range; lightning stops at a third, so a range of 500
		// ends about 166.7 units out.
		if (this.firingBehavior == GenericWeaponFireBehavior.Lightning) {
			Missed_Lightning(fireObj, shootRay);
		} else {
			fireObj.FireFromLocalPosNoHit(Vector3.zero, Quaternion.identity, shootRay.GetPoint(instant_maxRange));
		}
	}
	
	private void Missed_Lightning(InstantBulletParticlePair fireObj, Ray shootRay) {
		fireObj.FireFromLocalPosNoHit(Vector3.zero, Quaternion.identity, shootRay.GetPoint(instant_maxRange/3f));
	}

	/// <summary>
	/// Set in Awake or Initialize by casting the owner; null when the owner is not an AgentTank.
	/// </summary>
	protected AgentTank ownerTank;

	private void ApplyDOT(ITargettable target) {
		if (DOTDamager != null){
			// One damage-over-time object per target: an existing DOTRoundsDamager in the target's
			// children only has its end time changed, otherwise a new one is spawned, parented to
			// the target and configured with the owner's GUID, skill id and power.
			if (target != owner) {
				DOTRoundsDamager existingScript = target.transform.GetComponentInChildren<DOTRoundsDamager>();
				if (existingScript == null){
					GameObject gO = GameObject.Instantiate(DOTDamager, target.transform.position, target.transform.rotation);
					gO.transform.parent = target.transform;
					DOTRoundsDamager newScript = gO.GetComponent<DOTRoundsDamager>();
					newScript.Configure(ownerEntity.GUID, SourceSkill.id, this.power, DOTDuration);
				}
				else{
					existingScript.ChangeDestroyTime(DOTDuration);
				}
				
			}
		}
		else {
			Debug.Log("no DOTDamager has been set for this projectile, please set it in the inspector");
		}
	}
	
	private void Stun (ITargettable target)
	{
		// Only AgentTank targets are affected; others are skipped, and StunTime is passed to
		// LoseControl.
		if (target is AgentTank){
			AgentTank tank = target as AgentTank;
			
			tank.LoseControl(StunTime);
		}
	}
	
}

/// <summary>
/// A fire point and its optional Animation, played when a shot goes out from the node at the same
/// index.
/// </summary>
[System.Serializable]
public class WeaponFirePoint {
	public Transform transform;
	public Animation animation;
}
