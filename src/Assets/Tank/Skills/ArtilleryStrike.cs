/*
 * Drops a barrage of missiles. After launchDelay it fixes a point missileSpawnHeight above this
 * object. A chain of coroutines then spawns one missile every launchPace seconds near that point
 * until numberOfMissiles exist, each configured with theSignal's GUID, this skill and the signal's
 * current power.
 */
using UnityEngine;
using System.Collections;

public partial class ArtilleryStrike : MonoBehaviour {
	public EntityProjectile theSignal;
	private string firedByGUID;
	public string firedBySkill;
	public float launchDelay;
	public int numberOfMissiles;
	public float launchPace = 1;
	public float missileSpawnHeight = 40;
	public GameObject MissileToLaunch;
	private float power;
	private int missilesLaunched;
	private Vector3 aboveLocation;

	void Awake() {
		if (theSignal) {
			firedByGUID = theSignal.GUID;
			power = theSignal.Power;
		}
	}
	void Start () {
		firedByGUID = theSignal.GUID;
		StartCoroutine(waitThenLaunch(launchDelay));

	}

	IEnumerator launchMissile (float launchPace) {
		yield return new WaitForSeconds (launchPace);
		if (missilesLaunched < numberOfMissiles) {
			power = theSignal.Power;
			// The integer overload of Random.Range excludes its maximum, so each horizontal offset
			// is a whole number from -3 to 2.
			Vector3 offsetVector = new Vector3 (Random.Range(-3, 3), 0, Random.Range(-3, 3));
			var newMissile = Instantiate (MissileToLaunch, aboveLocation + offsetVector, transform.rotation);
			newMissile.GetComponent <ArtilleryDamager> ().Configure (firedByGUID, firedBySkill, power);
			missilesLaunched += 1;
			// Each launch starts the next one; with launchDelay 2, launchPace 1 and
			// numberOfMissiles 3, missiles appear near 3, 4 and 5 seconds and the fourth coroutine
			// ends without spawning.
			StartCoroutine (launchMissile (launchPace));
		}
			
	}
	IEnumerator waitThenLaunch(float launchDelay) {
		yield return new WaitForSeconds(launchDelay);
		// The drop point is read only here, so moving this object afterwards does not move the
		// barrage.
		aboveLocation = transform.position;
		aboveLocation.y += missileSpawnHeight;
		StartCoroutine(launchMissile(launchPace));
	}

}
