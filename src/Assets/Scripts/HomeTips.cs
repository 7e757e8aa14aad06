/*
 * Rotates spoken and written tips on the home screen: a weighted random HomeTip is picked, its
 * text shown and its clip played, then the next change waits. Each pick is made one cycle ahead,
 * so Update shows the tip chosen on the previous pass while choosing its successor. A chosen tip's
 * skip counter keeps it out of the next few draws, and each HomeTip reads its weight and text from
 * localization once in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class HomeTips : MonoBehaviour {
	public Text txt;
	public AudioSource audioSrc;

	[Header("Normal tips")]
	public HomeTip[] tips;


	HomeTip _nextTip;
	float _nextTipTime = 0;

	public int skipRecentTipCount = 5;
	
	void Awake() {
		for (int i = 0; i < tips.Length; i++) {
			tips[i].InitializeOdds();
		}
	}
	
	void OnEnable() {
		// The first pick leaves out tips needing leaderboard data, since _nextTipTime is 0 and
		// Update shows this tip on the next frame.
		PickNextTip(false);
	}

	void OnDisable() {
		_nextTip = null;
		_nextTipTime = 0;
		audioSrc.Stop();
	}

	void Update () {
		if (Time.unscaledTime > _nextTipTime) {
			var prevTip = _nextTip;
			PickNextTip();
			// The next change is at least 20 s away: a 10 s clip gives 20 s, a 25 s clip gives 28
			// s.
			_nextTipTime = Time.unscaledTime + Mathf.Max(20f, prevTip.GetAudioLength() + 3f);
			txt.text = prevTip.GetTextToDisplay();
			audioSrc.clip = prevTip.GetAudioClip();
			audioSrc.Play();
		}
	}

	/// <summary>
	/// Two passes apply the same filters: the first sums eligible weights, and the second walks
	/// them until the running sum reaches a random target. With weights 0.02 and 0.06 and a target
	/// of 0.05, the second tip wins. Skipped tips count down only when this walk reaches them
	/// before it stops.
	/// </summary>
	void PickNextTip(bool allowTipsNeedingData = true) {
		float totalOdds = 0;
		var playingEvent = GameManager.instance.runningPromoEventIds.Count > 0;
		for (int i = 0; i < tips.Length; i++) {
			if (!playingEvent && tips[i].eventsOnly) continue;
			if (tips[i].NeedsLeaderboardData && !allowTipsNeedingData) continue;
			if (tips[i].ShouldSkip()) continue;
			totalOdds += tips[i].DisplayOdds;
		}
		float targetNum = UnityEngine.Random.Range(0f, totalOdds);
		float searchNum = 0;
		for (int i = 0; i < tips.Length; i++) {
			if (!playingEvent && tips[i].eventsOnly) continue;
			if (tips[i].NeedsLeaderboardData && !allowTipsNeedingData) continue;
			if (tips[i].ShouldSkip()) {
				tips[i].UpdateSkipCounter();
				continue;
			}
			searchNum += tips[i].DisplayOdds;
			if (searchNum >= targetNum) {
				_nextTip = tips[i];
				_nextTip.Skip(skipRecentTipCount);
				break;
			}
		}
	}
}

[Serializable]
public class HomeTip {
	public string localizationKey;
	public bool eventsOnly;
	public AudioClip audio;

	public bool NeedsLeaderboardData { get; private set; }

	string _strToDisplay;
	float _displayOdds;
	public float DisplayOdds { get { return _displayOdds; } }

	int _skipCounter = 0;

	public bool ShouldSkip() {
		return _skipCounter > 0;
	}

	public void UpdateSkipCounter() {
		_skipCounter--;
	}

	public void Skip(int times) {
		_skipCounter = times;
	}

	public AudioClip GetAudioClip() {
		return audio;
	}

	public float GetAudioLength() {
		return audio.length;
	}

	/// <summary>
	/// The weight defaults to 0.02 unless a key_odds entry exists, and a value that fails to parse
	/// sets it to 0. An events-only tip whose text has a brace is formatted with two leaderboard
	/// ranks.
	/// </summary>
	public void InitializeOdds() {
		_displayOdds = 0.02f;
		if (Language.Has(localizationKey + "_odds", LocalizationSheet.SelectStageUI.ToString())) {
			float.TryParse(Language.Get(localizationKey + "_odds", LocalizationSheet.SelectStageUI.ToString()), out _displayOdds);
		}
		_strToDisplay = Language.Get(localizationKey, LocalizationSheet.SelectStageUI);

		if (eventsOnly && _strToDisplay.Contains("{")) {
			NeedsLeaderboardData = true;
		}
	}

	public string GetTextToDisplay() {
		if (eventsOnly && NeedsLeaderboardData) {
			long firstLBRank, secondLBRank;
			GameManager.instance.GetCachedTipsLBData(out firstLBRank, out secondLBRank);
			return string.Format(_strToDisplay, firstLBRank, secondLBRank);
		}
		return _strToDisplay;
	}
}
