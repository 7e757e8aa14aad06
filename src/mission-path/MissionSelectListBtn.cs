/*
 * A mission-select button forwards clicks from its Button, registered once in Awake, to an
 * optional callback that receives the button itself.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class MissionSelectListBtn : MonoBehaviour
{
	[HideInInspector]
	public int chainIx;

	[HideInInspector]
	public MissionConfigData missionData;

	[HideInInspector]
	public Action<MissionSelectListBtn> onBtnTapCallback;

	public Image image;
	public Image checkMark;
	public Button btn;

	void Awake()
	{
		btn.onClick.AddListener(OnBtnTapped);
		
	}

	void OnBtnTapped()
	{
		if(onBtnTapCallback != null)
		{
				onBtnTapCallback(this);
		}
	}

	/// <summary>
	/// Clearing these on disable means a re-enabled button needs its data and callback set again.
	/// </summary>
	private void OnDisable()
	{
		missionData = null;
		image.sprite = null;
		onBtnTapCallback = null;
	}
}
