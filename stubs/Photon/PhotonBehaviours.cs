// Stand-in for PUN's script bases in namespace Photon: Photon.MonoBehaviour (with photonView) and Photon.PunBehaviour (overridable callbacks).
using ExitGames.Client.Photon;

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		PhotonView cachedView;

		public PhotonView photonView
		{
			get
			{
				if (cachedView == null) cachedView = PhotonView.Get(this);
				return cachedView;
			}
		}
	}

	/// <summary>Callbacks arrive by name (like SendMessage); overriding these is one way to receive them.</summary>
	public class PunBehaviour : MonoBehaviour
	{
		public virtual void OnConnectedToPhoton() { }
		public virtual void OnConnectedToMaster() { }
		public virtual void OnJoinedLobby() { }
		public virtual void OnLeftLobby() { }
		public virtual void OnReceivedRoomListUpdate() { }
		public virtual void OnCreatedRoom() { }
		public virtual void OnJoinedRoom() { }
		public virtual void OnLeftRoom() { }
		public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg) { }
		public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) { }
		public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) { }
		public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
		public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
		public virtual void OnMasterClientSwitched(PhotonPlayer newMasterClient) { }
		public virtual void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps) { }
		public virtual void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged) { }
		public virtual void OnDisconnectedFromPhoton() { }
		public virtual void OnFailedToConnectToPhoton(DisconnectCause cause) { }
		public virtual void OnConnectionFail(DisconnectCause cause) { }
		public virtual void OnPhotonInstantiate(PhotonMessageInfo info) { }
	}
}
