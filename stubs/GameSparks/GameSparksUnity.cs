// Stand-in for the GameSparks Unity SDK's GameSparksUnity component: it connects GS and answers the waiting requests each frame.
using GameSparks.Core;
using GameSparks.Platforms;
using UnityEngine;

public class GameSparksUnity : MonoBehaviour
{
	void Awake()
	{
		GS.Connect(this, gameObject.AddComponent<PlatformBase>());
	}

	void Update()
	{
		GS.Update();
	}
}
