// Stand-in for Photon Unity Networking (PUN classic): DisconnectCause, why a connection failed or ended.
public enum DisconnectCause { ExceptionOnConnect = 1023, SecurityExceptionOnConnect = 1022, TimeoutDisconnect = 1040, DisconnectByServer = 1041, DisconnectByClientTimeout = 1042, InvalidAuthentication = 32767, MaxCcuReached = 32757 }
