/*
 * On the first collision, waits sleepDelay seconds, then puts sleepThing to sleep and makes it
 * kinematic, freezing it; the sleep flag stops later collisions from starting more delays.
 */
using System.Collections;
using UnityEngine;

public class PhysicsSleep : MonoBehaviour {

	public float sleepDelay;
	public Rigidbody sleepThing;
    private bool sleep = false;

    void OnCollisionEnter(Collision collision)
    {
        if(sleep == false)
        {
            sleep = true;
            StartCoroutine(GoSleep(sleepDelay));
        }
    }
    IEnumerator GoSleep(float delay)
    {
        yield return new WaitForSeconds(delay);
        sleepThing.Sleep();
        sleepThing.isKinematic = true;
        Debug.Log("Sleep");
    }
}
