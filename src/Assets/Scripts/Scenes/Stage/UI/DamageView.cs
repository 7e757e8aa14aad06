/*
 * Shows a floored damage number that sways sideways on a sine of level time around a raised start
 * point, then fades out after a delay.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public partial class DamageView : MonoBehaviour
{
	public Text damageAmount;

	public float amplitude = 10.0f;
	public float period = 5.0f;
	public float riseSpeed = 1.2f;
	public float fadeDelay = 1.0f;
	private float height = 2.0f;
	private Vector3 startY;

	public void Configure(float damage, float heightOffset){
		damageAmount.text = Mathf.FloorToInt(damage).ToString ();
		// Only read in Start, so this must run before Start to change the offset.
		height = heightOffset;
	}

	protected void Start()
	{
		startY = this.transform.position;
		startY.y += height;
	
		StartCoroutine(DelayThenFade(fadeDelay));
	}

	protected void Update()
	{
		float cycles = Time.timeSinceLevelLoad / period;
		// Every instance uses the same level clock, so all of them sway in step.
		float wave = amplitude * Mathf.Sin( cycles );
		this.transform.position = startY + Vector3.left * wave;
	}
	
	private IEnumerator DelayThenFade(float fadeDelay)
	{
		yield return new WaitForSeconds(fadeDelay);
		damageAmount.CrossFadeAlpha(0, 0.33f, true);
	}
}
