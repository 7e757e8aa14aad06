/*
 * Smooths networked movement for objects this client does not own. The owner writes its local
 * position, rotation and tick count at each serialization, and receivers push every state, stamped
 * with Photon's send time, onto the front of a 20-slot buffer. Update then shows the object
 * InterpolationDelay seconds in the past, blending the two buffered states around that time, or
 * easing toward the newest state once it is older than that.
 */
using UnityEngine;
using System;
//This class is required for improved player movement and animation.

[RequireComponent(typeof(PhotonView))]
public partial class PhotonPositionInterpolation : Photon.MonoBehaviour, IPunObservable {
	private int m_TimestampCount;
	public double InterpolationDelay = 0.15;
	private State[] m_BufferedState;

	// A received position and rotation, with the time it was sent.
	struct State {
		public double timestamp;
		public Vector3 pos;
		public Quaternion rot;
	}

	public PhotonPositionInterpolation() {
		m_BufferedState = new State[20];
	}

	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
		if (stream.isWriting)
		{
			Vector3 pos = transform.localPosition;
			Quaternion rot = transform.localRotation;

			stream.Serialize(ref pos);
			stream.Serialize(ref rot);
			stream.SendNext(Environment.TickCount);
		}
		else
		{
			Vector3 pos = Vector3.zero;
			Quaternion rot = Quaternion.identity;

			stream.Serialize(ref pos);
			stream.Serialize(ref rot);
			// Read and discarded so the stream stays aligned with the three values the writer
			// sent.
			stream.ReceiveNext(); // the sender's tick count

			for (int i = m_BufferedState.Length - 1; i >= 1; i--)
			{
				m_BufferedState[i] = m_BufferedState[i - 1];
			}

			State state;
			state.timestamp = info.timestamp;
			state.pos = pos;
			state.rot = rot;
			m_BufferedState[0] = state;

			m_TimestampCount = Mathf.Min(m_TimestampCount + 1, m_BufferedState.Length);
			for (int i = 0; i < m_TimestampCount - 1; ++i)
			{
				if (m_BufferedState[i].timestamp < m_BufferedState[i + 1].timestamp)
				{
					Debug.Log("State inconsistent");
				}
			}
		}
	}

	public void Update() {
		if (photonView.isMine || !PhotonNetwork.inRoom || m_TimestampCount == 0)
		{
			return;
		}

		// E.g. time 10.00 with delay 0.15 targets 9.85; states at 9.90 and 9.80 give t = 0.05 /
		// 0.10 = 0.5, halfway between them.
		double interpolationTime = PhotonNetwork.time - InterpolationDelay;

		if (m_BufferedState[0].timestamp > interpolationTime)
		{
			for (int i = 0; i < m_TimestampCount; i++)
			{
				// If no buffered state is old enough, the oldest filled one is used, and Lerp and
				// Slerp clamp the resulting negative t to that state's pose.
				if (m_BufferedState[i].timestamp <= interpolationTime || i == m_TimestampCount - 1)
				{
					State rhs = m_BufferedState[Mathf.Max(i - 1, 0)];
					State lhs = m_BufferedState[i];

					double length = rhs.timestamp - lhs.timestamp;
					float t = 0.0F;
					if (length > 0.0001)
					{
						t = (float)((interpolationTime - lhs.timestamp) / length);
					}

					transform.localPosition = Vector3.Lerp(lhs.pos, rhs.pos, t);
					transform.localRotation = Quaternion.Slerp(lhs.rot, rhs.rot, t);
					return;
				}
			}
		}
		else
		{
			State state = m_BufferedState[0];

			transform.localPosition = Vector3.Lerp(transform.localPosition, state.pos, Time.deltaTime * 20);
			transform.localRotation = state.rot;
		}
	}
}
