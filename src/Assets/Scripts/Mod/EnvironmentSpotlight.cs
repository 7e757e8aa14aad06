/*
 * Turns this object about its Z axis to follow the local human actor's main agent. It looks up
 * that target each frame until one exists, then eases toward it.
 */
using UnityEngine;

public class EnvironmentSpotlight : MonoBehaviour {

    GameObject target;
    public float rate = 180f;
    public float maxAngle = 90f;
    private float currentAngle = 0f;
	void Update () {
        if(target == null) {
            if (StageManager.instance!=null && Stage.instance.localHumanActor != null) {
                target = Stage.instance.localHumanActor.mainAgent.gameObject;
            }
        } else {
            // Vector2.Angle is unsigned (0 to 180) and measured from straight down, so the x
            // comparison below supplies the sign.
            float angle = Vector2.Angle(target.transform.position - transform.position, Vector2.up * -1);
            // With the default maxAngle of 90, a target at 120 degrees sends the light back to
            // pointing straight down.
            if(angle > maxAngle) {
                angle = 0f;
            }
            if(target.transform.position.x < transform.position.x) {
                angle *= -1;
            }
            // Caps turning at rate degrees per second.
            currentAngle = Mathf.MoveTowards(currentAngle, angle, rate * Time.deltaTime);
            transform.localRotation = Quaternion.Euler(0, 0, currentAngle);
        }
		
	}
}
