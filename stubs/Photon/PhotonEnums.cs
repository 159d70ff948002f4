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
	au = 5
}

public enum ClientState
{
	PeerCreated,
	JoinedLobby,
	Joining,
	Joined,
	Leaving,
	ConnectingToMasterserver,
	Disconnected,
	ConnectedToMaster
}

public enum DisconnectCause
{
	ExceptionOnConnect = 1023,
	DisconnectByServerLogic = 1043
}

/// <summary>Marks a method that PhotonView.RPC may call.</summary>
[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}
