/*
 * Samples the on-screen joystick axes each frame into cached values and streams them over Photon.
 * Two flags gate the sampling, and one of them is persisted through ES2. Awake publishes this
 * object as the static instance. Start waits for GameUI to exist before taking its joystick, and
 * Update reads input only while the main agent allows control.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

public class ActorHumanLocal : ActorHuman
{
	public bool controlEnabled = true;

	public bool controlEnabledLDCF = true;

	/// <summary>
	/// Each Awake overwrites this, so it holds the last local human actor to wake.
	/// </summary>
	private static ActorHumanLocal _localPlayerInstance;

	private Joystick joystick;

	private float lastVerticalInput;

	private float lastHorizontalInput;

	public static ActorHumanLocal instance
	{
		get
		{
			return ActorHumanLocal._localPlayerInstance;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		ActorHumanLocal._localPlayerInstance = this;
	}

	/// <summary>
	/// Sends vertical before horizontal, so a reader must take them in that order; nothing happens
	/// when reading.
	/// </summary>
	public override void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting)
		{
			stream.SendNext(this.lastVerticalInput);
			stream.SendNext(this.lastHorizontalInput);
		}
	}

	public void OnUIButtonHolding()
	{
	}

	public void OnUIButtonTap()
	{
	}

	public void LoadGameData(ES2Reader es2reader)
	{
		if (es2reader.HasKey("controlEnableLDCF"))
		{
			// If the key is missing, the field keeps its current value, which defaults to true.
			this.controlEnabledLDCF = es2reader.Read<bool>("controlEnableLDCF");
		}
	}

	public void SaveGameData(ES2Writer es2writer)
	{
		es2writer.Write(this.controlEnabledLDCF, "controlEnableLDCF");
	}

	public bool CanMove()
	{
		return this.controlEnabled && this.controlEnabledLDCF;
	}

	private float GetInputHorizontal()
	{
		// If either flag is false, the axis reads as 0.
		return (!this.controlEnabled || !this.controlEnabledLDCF) ? 0f : CrossPlatformInputManager.GetAxis(this.joystick.horizontalAxisName);
	}

	private float GetInputVertical()
	{
		return (!this.controlEnabled || !this.controlEnabledLDCF) ? 0f : CrossPlatformInputManager.GetAxis(this.joystick.verticalAxisName);
	}

	public void DisableInput()
	{
		this.controlEnabled = false;
	}

	public void EnableInput()
	{
		this.controlEnabled = true;
	}

	private void Update()
	{
		// While control is blocked, the cached inputs keep their last values instead of resetting
		// to zero.
		if (this.mainAgent != null && (this.mainAgent as AgentTank).canBeControlled)
		{
			this.lastVerticalInput = this.GetInputVertical();
			this.lastHorizontalInput = this.GetInputHorizontal();
		}
	}

	private IEnumerator Start()
	{
		// Polls once per frame, so the joystick stays null until GameUI appears.
		while (GameUI.instance == null)
		{
			yield return null;
		}
		this.joystick = GameUI.instance.joystick;
		yield break;
	}

	public override bool Defeated()
	{
		// An actor with no main agent never counts as defeated.
		return !(this.mainAgent == null) && this.mainAgent.IsDead;
	}
}
