/*
 * When the local human's main agent enters this trigger box, it switches the scene's fog color and
 * distances to this area's values and can pull the game camera's far clip in to the fog end.
 * Nothing here restores them on exit.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class FogArea : MonoBehaviour 
{
	[System.NonSerialized]
	public BoxCollider boxCollider;
	public Color fogColor;
	public float fogStart;
	public float fogEnd;
	public bool updateCameraFarClip;

	private void Awake()
	{
		boxCollider = GetComponent<BoxCollider>();
		boxCollider.isTrigger = true;
	}

	public void OnTriggerEnter(Collider other)
	{
		if (!enabled) 
		{
			return;
		}

		if (other.attachedRigidbody == null) 
		{
			return;
		}

		if (Stage.instance.localHumanActor == null || Stage.instance.localHumanActor.mainAgent == null) 
		{
			return;
		}
	
		if (other.attachedRigidbody.gameObject == Stage.instance.localHumanActor.mainAgent.gameObject) 
		{
			RenderSettings.fogColor = fogColor;
			RenderSettings.fogStartDistance = fogStart;
			RenderSettings.fogEndDistance = fogEnd;

			if (updateCameraFarClip) 
			{
				Stage.instance.gameCamera.farClipPlane = fogEnd;
			}
		}
	}
}
