// Stand-in for Photon Unity Networking (PUN classic): PhotonStream, the values a view writes and its copies read back in order.
using System.Collections.Generic;

public class PhotonStream
{
	readonly List<object> values = new List<object>();
	int next;

	public PhotonStream(bool write)
	{
		isWriting = write;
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
}
