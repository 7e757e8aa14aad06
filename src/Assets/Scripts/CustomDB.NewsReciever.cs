/*
 * MonoBehaviour base whose virtual RefreshContents is empty; subclasses supply the behaviour.
 */
using UnityEngine;

public class NewsReciever : MonoBehaviour {

	public virtual void RefreshContents()
	{
	}

}
