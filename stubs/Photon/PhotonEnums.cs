// Stand-in for the PUN client library's enums and attribute: PhotonTargets, CloudRegionCode, ClientState, DisconnectCause, PunRPC.
using System;

public enum PhotonTargets
{
	All,
	Others,
	MasterClient,
	AllBuffered,
	OthersBuffered,
	AllViaServer,
	AllBufferedViaServer
}

public enum CloudRegionCode
{
	eu = 0,
	us = 1,
	asia = 2,
	jp = 3,
	au = 5,
	usw = 6,
	sa = 7,
	cae = 8,
	kr = 9,
	@in = 10,
	none = 4
}

public enum ClientState
{
	Uninitialized,
	PeerCreated,
	Queued,
	Authenticated,
	JoinedLobby,
	DisconnectingFromMasterserver,
	ConnectingToGameserver,
	ConnectedToGameserver,
	Joining,
	Joined,
	Leaving,
	DisconnectingFromGameserver,
	ConnectingToMasterserver,
	QueuedComingFromGameserver,
	Disconnecting,
	Disconnected,
	ConnectedToMaster,
	ConnectingToNameServer,
	ConnectedToNameServer,
	DisconnectingFromNameServer,
	Authenticating
}

public enum DisconnectCause
{
	ExceptionOnConnect = 1023,
	Exception = 1026,
	DisconnectByServerTimeout = 1041,
	DisconnectByClientTimeout = 1040,
	InternalReceiveException = 1039,
	InvalidRegion = 32756,
	MaxCccuReached = 32757,
	DisconnectByServerLogic = 1043
}

/// <summary>Marks a method that PhotonView.RPC may call.</summary>
[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}
