/*
 * Keeps one persistent music player that plays either a one-shot track or a looping track by name,
 * fading out the old track before switching. Awake builds the name lookup and adds the
 * AudioSource, so the static OneShot and Loop calls do nothing until an instance exists. Those
 * calls only choose the active entry, and Update does the switching. Update fades volume by real
 * time and stores each entry's playback position so a track can resume where it stopped.
 */
using System.Collections.Generic;
using UnityEngine;

public class MusicManager : MonoBehaviour {

	public Dictionary<string, MusicListEntry> dict = new Dictionary<string, MusicListEntry>();
	
	public string currentLoopPlaylist = string.Empty;

	private static MusicManager _instance;
	public static MusicManager instance { get { return _instance; } }

	[System.NonSerialized]
	public AudioSource audioSource;
	public MusicListEntry[] musicPlaylists;

	/// <summary>
	/// While set, a one-shot takes priority over the looping entry; Update clears it once it ends,
	/// which lets the loop play again.
	/// </summary>
	MusicListEntry oneShotClip = null;
	MusicListEntry currentLoopingClip = null;
	float currentVolume;
	float lastRealTimeSeen = 0;

	bool updateRanOnce = false;

	public void OnMusicPreferencesChanged()
	{
		// Music counts as on only when the stored value is exactly 1.
		bool isBgMusicOn = (PlayerPrefs.GetInt("BGMusic") == 1);
		audioSource.mute = !isBgMusicOn;
	}

	public static void OneShot(string name, bool resumeMainLoopAfter = false) 
	{
		if (_instance == null || !_instance.dict.ContainsKey(name))
		{
			return;
		}

		// dont bother if that's already the active loop
		if (_instance.currentLoopingClip != null && _instance.currentLoopingClip.name == name)
		{
			return;
		}

		// Dropping the loop here means nothing plays after the one-shot finishes.
		if (!resumeMainLoopAfter)
		{
			_instance.currentLoopingClip = null;
		}

		_instance.oneShotClip = _instance.dict[name];
		_instance.oneShotClip.Reset();
	}

	public static void Loop(string name, bool resumeFromLastPosition = true, float fadeTime = 0.2f) 
	{
		if (_instance == null || !_instance.dict.ContainsKey(name))
		{
			return;
		}

		// dont fade if this is already the active loop
		if (_instance.currentLoopingClip != null && _instance.currentLoopingClip.name == name) 
		{
			return;
		}

		_instance.oneShotClip = null; // overwrites everything
		_instance.currentLoopingClip = _instance.dict[name];

		// Otherwise Update seeks to the entry's cached time when it switches to it.
		if (!resumeFromLastPosition) 
		{
			_instance.currentLoopingClip.Reset();
		}
	}

	void Start()
	{
		if (!PlayerPrefs.HasKey("BGMusic")) 
		{
			PlayerPrefs.SetInt("BGMusic", 1);
			audioSource.mute = false;
		}
		else
		{
			OnMusicPreferencesChanged();
		}
	}

	void Awake () 
	{
		if (_instance == null) 
		{
			_instance = this;
			audioSource = gameObject.AddComponent<AudioSource>();
			DontDestroyOnLoad(gameObject);
			foreach(var clip in musicPlaylists) 
			{
				// Duplicate names keep the first entry.
				if(dict.ContainsKey(clip.name)) {
					Debug.LogError("MusicManager: Multiple Entries for track named: " + clip.name);
				}else{
					dict.Add(clip.name, clip);
				}
			}
		}
		else 
		{
			// A later copy, such as one from a reloaded scene, removes itself so the first
			// instance stays the only one.
			DestroyImmediate(gameObject);
		}
	}

	void Update()
	{
		// the first update on startup contains large delta time, chop it
		if (!updateRanOnce)
		{
			updateRanOnce = true;
			// Seeds the real-time baseline so the first fade step measures from here.
			lastRealTimeSeen = Time.realtimeSinceStartup;
			return;
		}

		// no data to play anyway
		MusicListEntry activeClip = oneShotClip != null ? oneShotClip : currentLoopingClip;
		if (activeClip == null)
		{
			return;
		}

		AudioClip clip = activeClip.clip;

		// track switches over?
		if (audioSource.clip != clip)
		{
			// time to drop the volume down?
			bool fullyFaded = ContinueFadingVolume();
			if (fullyFaded)
			{
				// One-shots don't loop, so their end can be detected below.
				audioSource.loop = (oneShotClip == null);
				audioSource.clip = clip;
				audioSource.time = activeClip.cachedTimeIx;

				audioSource.Play();
			}
		}
		else // its the currently playing track
		{
			// cache time ix for switching back later
			activeClip.cachedTimeIx = audioSource.time;

			// check if the active clip has has played through
			if (oneShotClip != null && (!audioSource.isPlaying || audioSource.time >= activeClip.clip.length))
			{
				// Letting a finished one-shot go makes the looping entry active again on the next
				// Update.
				oneShotClip = null;
			}

			ContinueRecoveringVolume();
		}
	}
	
	bool ContinueFadingVolume()
	{
		float delta = Time.realtimeSinceStartup - lastRealTimeSeen;
		lastRealTimeSeen = Time.realtimeSinceStartup;
		// Volume moves at 5 per second of real time, so a full fade takes 0.2 s; for example, a
		// 0.05 s frame drops 1.0 to 0.75.
		currentVolume = Mathf.Clamp01(currentVolume - delta * 5);
		audioSource.volume = currentVolume;
		// Once this returns true, the caller loads and starts the new clip.
		return currentVolume <= 0;
	}

	bool ContinueRecoveringVolume()
	{
		float delta = Time.realtimeSinceStartup - lastRealTimeSeen;
		lastRealTimeSeen = Time.realtimeSinceStartup;
		currentVolume = Mathf.Clamp01(currentVolume + delta * 5);
		audioSource.volume = currentVolume;
		return currentVolume >= 1;
	}
}

[System.Serializable]
public class MusicListEntry 
{
	public string name = "Clip";
	public AudioClip clip;
	public float cachedTimeIx = 0;

	public void Reset() 
	{
		cachedTimeIx = 0;
	}
}
