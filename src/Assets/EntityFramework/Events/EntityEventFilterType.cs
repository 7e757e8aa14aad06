/// <summary>
/// Kinds of a responder's event filters: AND/OR group start and end markers, and a sender-GUID
/// match.
/// </summary>
public enum EntityEventFilterType
{
	AND_GROUP_START,
	OR_GROUP_START,
	GROUP_END,
	SenderGUID
}
