/*
 * Each frame, turns this object to share the game camera's forward and up directions, and does
 * nothing while no camera is set.
 */
using UnityEngine;

public class LookAtStageCamera : MonoBehaviour {

	// Update is called once per frame
	void Update () {

        Camera camera = Stage.instance.gameCamera;

        if(camera != null) 
        {
            transform.LookAt(
                transform.position + camera.transform.rotation * Vector3.forward,
                camera.transform.rotation * Vector3.up
            );
        }
	}
}
