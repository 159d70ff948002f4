/*
 * Declares shared value sets and two interfaces. The enums cover menu buttons, join, lobby and
 * matchmaking options, sync and ownership choices, log levels, connection states and property
 * targets. One interface is a serialization callback that takes a PhotonStream and message info.
 * The other is a prefab pool that creates objects by id, position and rotation and takes them back
 * through Destroy.
 */
using System;
using UnityEngine;

public enum AmmoDisplayMode
{
	Player,
	Vehicle
}

public enum AuthModeOption
{
	Auth,
	AuthOnce,
	AuthOnceWss
}

public enum ButtonAction
{
	GoLoginMain,
	ShowRegister,
	PlayAsGuest,
	Login,
	Register,
	JoinRegionUS,
	JoinRegionEU,
	JoinRegionAS,
	ShowLoadout,
	ShowCreate,
	ShowFind,
	ShowPlayers,
	GetTop,
	GetWorst,
	CreateRoom,
	JoinRoom,
	OpenMenuSettings,
	OpenChangeRegion,
	IngameResume,
	IngameChangeTeam,
	IngameSettings,
	IngameDisconnect,
	JoinTeam,
	None,
	HowToPlay,
	Credits,
	RefreshServerList,
	OpenMoreGames,
	OpenDeveloperGames,
	OpenPlayStoreDiana,
	OpenPlayStoreTata,
	Character,
	MyCharacter,
	TeamAbuton,
	TeamBbuton,
	MyWeapons,
	Join,
	TeamZombiesButton,
	Recover,
	DoRecover,
	KeepStats,
	ResetStats,
	OpenWinLooseLeaderboard,
	OpenKillDeathLeaderboard,
	ShowLogin,
	GoToFirstMenu,
	CreateAccountFirstScene,
	LogOut,
	FightAgainstSoldiers,
	FightAgainstZombies,
	FindObject,
	KillANumberOfZombies,
	TimeToSurvive,
	WaveSystem,
	ChooseMapSp,
	LoadMapSp,
	RestartSp,
	SwapWeaponUiButton,
	Exit,
	ImZombie,
    ContinueToNextMap
}

internal enum JoinType
{
	CreateRoom,
	JoinRoom,
	JoinRandomRoom,
	JoinOrCreateRoom
}

public enum SettingsModifierType
{
	PrevQual,
	NextQual,
	SetSensitivity,
	SetStyleWASD,
	SetStyleZQSD
}

public enum SettingType
{
	RoundTime,
	MaxPlayers
}

public enum KeyboardStyle
{
	wasd,
	zqsd,
}

public enum JoinMode : byte
{
	Default,
	CreateIfNotExists,
	JoinOrRejoin,
	RejoinOnly,
}

public enum LobbyType : byte
{
	Default,
	/// <summary>
	/// Default is 0 and SqlLobby is set to 2, so the value 1 has no name here and AsyncRandomLobby
	/// becomes 3.
	/// </summary>
	SqlLobby = 2,
	AsyncRandomLobby
}

public enum MatchmakingMode : byte
{
	FillRoom,
	SerialMatching,
	RandomMatching,
}

public enum OnSerializeRigidBody
{
	OnlyVelocity,
	OnlyAngularVelocity,
	All,
}

public enum OnSerializeTransform
{
	OnlyPosition,
	OnlyRotation,
	OnlyScale,
	PositionAndRotation,
	All,
}

public enum OwnershipOption
{
	Fixed,
	Takeover,
	Request,
}

public interface IPunObservable
{
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}

public interface IPunPrefabPool
{
	GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation);
	void Destroy(GameObject gameObject);
}

public enum PhotonLogLevel
{
	ErrorsOnly,
	Informational,
	Full,
}

public enum PressedKeyCode
{
	SpeedUpPressed,
	SpeedDownPressed,
	ForwardPressed,
	BackPressed,
	LeftPressed,
	RightPressed,
	TurnLeftPressed,
	TurnRightPressed,
}

public enum ReceiverGroup : byte
{
	Others,
	All,
	MasterClient,
}

public enum ServerConnection
{
	MasterServer,
	GameServer,
	NameServer,
}

public enum States
{
	Idle,
	Attack,
	nul
}

public enum ViewSynchronization
{
	Off,
	ReliableDeltaCompressed,
	Unreliable,
	UnreliableOnChange,
}

public enum ConnectionState
{
	Disconnected,
	Connecting,
	Connected,
	Disconnecting,
	InitializingApplication,
}

/// <summary>
/// Flags lets members combine bitwise; GameAndActor (3) is the same value as Game | Actor (1 | 2).
/// </summary>
[Flags]
public enum PropertyTypeFlag : byte
{
	None = 0,
	Game = 1,
	Actor = 2,
	GameAndActor = 3
}
