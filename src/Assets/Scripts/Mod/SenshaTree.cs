/*
 * Keeps a rigidbody asleep until something wakes it, then plays a fall sound chosen by treeSound.
 * It removes the object four seconds later and may spawn another object at a local offset.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public partial class SenshaTree : MonoBehaviour {

    [SerializeField] private Rigidbody rb;
	[SerializeField] private GameObject instantiateOnDelete;
	[SerializeField] private Vector3 instantiateLocalPos;
	/// <summary>
	/// Zero means no removal is scheduled; any other value is the Time.time at which to remove the
	/// object.
	/// </summary>
	private float deleteTime = 0;
	
	private EnvSound snd;

	[SerializeField]
	private TreeSound treeSound = TreeSound.Tree;
	private enum TreeSound {None, Tree, Stone, Metal}

	void Start()
	{
		if(rb == null) 
		{
			rb = gameObject.GetComponent<Rigidbody>();
			if(rb == null) 
			{
				rb = gameObject.AddComponent<Rigidbody>();
			}
		}
		rb.Sleep();
		rb.useGravity = true;

	}

	void Update () 
	{
		if(!rb.IsSleeping() && deleteTime == 0){
			TreeBreakSound();
			deleteTime = Time.time + 4f;
		}
		if(deleteTime != 0 && deleteTime < Time.time){
			Destroy(gameObject);
			// Destroy takes effect at frame end, so the transform can still give the spawn
			// position.
			if(instantiateOnDelete != null){
				Instantiate(instantiateOnDelete, transform.TransformPoint(instantiateLocalPos), transform.rotation, null);
			}
		}
	}

	void TreeBreakSound()
	{
		snd = gameObject.AddComponent<EnvSound>();
		StartCoroutine(TreeBreak());
	}

	private IEnumerator TreeBreak() 
	{
		// After two frames the newly added EnvSound has had its Start run before PlaySound is
		// called.
		yield return null;
		yield return null;

		if(snd != null) 
		{
			switch(treeSound) 
			{
				case TreeSound.None: 
				break;

				case TreeSound.Tree: 
				snd.PlaySound(EnvSFX.TreeFall);
				break;

				case TreeSound.Stone: 
				snd.PlaySound(EnvSFX.StoneFall);
				break;

				case TreeSound.Metal: 
				snd.PlaySound(EnvSFX.MetalFall);
				break;
			}
			
		} 
		else 
		{
			Debug.LogError("snd not assigned.\n");
		}
	}

}
