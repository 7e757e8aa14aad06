/*
 * Each array starts empty rather than null, so code that reads Length or iterates a kind left
 * unset in the inspector sees zero clips.
 */
using UnityEngine;

// The scene's weapon sound clips, by kind of weapon.
public class WeaponSoundList : MonoBehaviour
{
	public AudioClip[] AttackFire = new AudioClip[0];
	public AudioClip[] AttackIce = new AudioClip[0];
	public AudioClip[] AttackLightning = new AudioClip[0];
	public AudioClip[] AttackMeleeSmall = new AudioClip[0];
	public AudioClip[] AttackMeleeMedium = new AudioClip[0];
	public AudioClip[] AttackMeleeLarge = new AudioClip[0];
	public AudioClip[] AttackProjectile = new AudioClip[0];
	public AudioClip[] TankMissile = new AudioClip[0];
	public AudioClip[] TankDart = new AudioClip[0];
	public AudioClip[] Laser = new AudioClip[0];
}
