// What an entity event carries: its kind, the sender's and the receiver's GUIDs (no object references), and a string, an int and a float.
public class EntityEventArgs
{
	public EFEvent eventType;
	public string senderGUID;
	public string eventReceiverGUID;
	public string message;
	public int intParam;
	public float floatParam;

	public EntityEventArgs()
	{
	}

	public EntityEventArgs(GameEntity sender, EFEvent eventType, GameEntity receiver = null, string message = null, int intParam = 0, float floatParam = 0f)
		: this(sender == null ? null : sender.GUID, eventType, receiver == null ? null : receiver.GUID)
	{
		this.message = message;
		this.intParam = intParam;
		this.floatParam = floatParam;
	}

	public EntityEventArgs(string senderGUID, EFEvent eventType, string eventReceiverGUID)
	{
		this.senderGUID = senderGUID;
		this.eventType = eventType;
		this.eventReceiverGUID = eventReceiverGUID;
	}
}
