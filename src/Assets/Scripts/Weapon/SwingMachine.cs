/*
 * Swings the object's local rotation back and forth between two Euler orientations while auto-fire
 * is on, and eases it back to its starting local rotation once auto-fire stops. Two coroutines,
 * started and stopped by name, take turns; each switch stops the other loop first so only one
 * drives the rotation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class SwingMachine : MonoBehaviour
{
    private float rotate;
    public float speed = 100f;
    private bool isStartRotation = true;
    public Vector3 rotationStart;
    public Vector3 rotationEnd;
    private Quaternion defaultRotation;
    private Quaternion q1;
    private Quaternion q2;

    // Use this for initialization
    void Start()
    {
        defaultRotation = transform.localRotation;

        q1 = transform.localRotation;
        q2 = Quaternion.Euler(rotationEnd);
    }

    // Update is called once per frame
    void Update()
    {
    }

    private void OnAutoFire()
    {
        StopCoroutine("OnDefaultUpdate");
        StartCoroutine("OnSwingUpdate");
    }

    private void OnStopAutoFire()
    {
        StopCoroutine("OnSwingUpdate");
        StartCoroutine("OnDefaultUpdate");
    }

    private IEnumerator OnSwingUpdate()
    {
        while (true)
        {
            rotate += Time.deltaTime * speed;

            // rotate ping-pongs in 0..1 by flipping speed's sign; e.g. speed 2, deltaTime 0.25
            // gives 0.5, 1.0, 1.5, which clamps to 1 and sets speed to -2 so it heads back down.
            if (rotate < 0 || rotate > 1)
            {
                speed = -speed;
                rotate = Mathf.Clamp01(rotate);

                // The first swing starts from the pose captured in Start; from the first bounce
                // on, q1 becomes rotationStart, so later swings run between rotationStart and
                // rotationEnd.
                if (isStartRotation)
                {
                    isStartRotation = false;

                    q1 = Quaternion.Euler(rotationStart);
                }
            }

            transform.localRotation = Quaternion.Slerp(q1, q2, rotate);

            yield return null;
        }
    }

    private IEnumerator OnDefaultUpdate()
    {
        while (true)
        {
            // Returns to the startup pose at 40 degrees per second.
            transform.localRotation = Quaternion.RotateTowards(transform.localRotation, defaultRotation, Time.deltaTime * 40f);

            yield return null;
        }
    }
}
