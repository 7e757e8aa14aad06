/*
 * A trigger box that carries a minimap texture and its map size; when the local human's main agent
 * enters, it hands itself to the stage as the current minimap area.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent(typeof(BoxCollider))]
public class MinimapArea : MonoBehaviour 
{
	public Texture2D mapTexture;
	[SerializeField] private float MapHeight;
	[SerializeField] private float MapWidth;

	[System.NonSerialized] public float adjustedMapHeight;
	[System.NonSerialized] public float adjustedMapWidth;

	public float aspectRatio = 1.5f;
    
    [System.NonSerialized] public BoxCollider boxCollider;

    [Tooltip("1 ~ 4+, 2 recommended. How many times to zoom in over default.")]
    [System.NonSerialized] 
    public float zoomOutFactor = 2f;
    

	private void Awake()
	{
		boxCollider = GetComponent<BoxCollider>();
		boxCollider.isTrigger = true;
		// The adjusted sizes start as the serialized ones and are public, so other code can change
		// them without touching the serialized values.
		adjustedMapHeight = MapHeight;
		adjustedMapWidth = MapWidth;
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
			Stage.instance.ChangeMinimapArea(this);
		}
	}

}
