// What SyncManager.CheckInternetConnection answers.
public enum RFMConnectStatus
{
	notReachable,
	maintenance,
	success
}
