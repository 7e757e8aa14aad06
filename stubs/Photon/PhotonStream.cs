// Stand-in for Photon Unity Networking (PUN classic): PhotonStream, the values a view's owner writes and its copies read back in order.
using System.Collections.Generic;
using UnityEngine;

public class PhotonStream
{
	readonly List<object> values = new List<object>();
	int next;

	public PhotonStream(bool write)
	{
		isWriting = write;
	}

	internal PhotonStream(object[] incoming)
	{
		values.AddRange(incoming);
	}

	public bool isWriting { get; private set; }
	public bool isReading { get { return !isWriting; } }
	public int Count { get { return values.Count; } }

	public void SendNext(object obj)
	{
		values.Add(obj);
	}

	public object ReceiveNext()
	{
		return values[next++];
	}

	public void Serialize(ref Vector3 obj)
	{
		if (isWriting) SendNext(obj); else obj = (Vector3)ReceiveNext();
	}

	public void Serialize(ref Quaternion obj)
	{
		if (isWriting) SendNext(obj); else obj = (Quaternion)ReceiveNext();
	}

	internal object[] ToArray()
	{
		return values.ToArray();
	}
}
