/*
 * Empty MonoBehaviour whose Start and Update do nothing.
 */
using UnityEngine;

public class TransferingOutUI : MonoBehaviour 
{
	void Start () 
	{
		
	}

	void Update () 
	{
		
	}
}
