/*
 * Connects Photon to a cloud region, one public handler per region, all sending GameVersion. The
 * static helper only disconnects; when Photon reports the disconnect, the menu's chooseserve flag
 * is cleared and lob is hidden.
 */
using UnityEngine;

public class ServerChose : MonoBehaviour {
	private bool connected = false;
	private int connectiontryings = 0;
	public GameObject lob;
	public GameObject serverdialog;

	public string GameVersion = "2.0";
	void Update() {
	
	}
	public void us() {
		PhotonNetwork.ConnectToRegion(CloudRegionCode.us, GameVersion);
		
	}
	public void eu() {
		PhotonNetwork.ConnectToRegion(CloudRegionCode.eu, GameVersion);
	}
	public void au() {
		PhotonNetwork.ConnectToRegion(CloudRegionCode.au, GameVersion);
	}
	
	public void asia() {
		PhotonNetwork.ConnectToRegion(CloudRegionCode.asia, GameVersion);
	}

	public void jp() {
		PhotonNetwork.ConnectToRegion(CloudRegionCode.jp, GameVersion);
	}
	public static void chooseserverondisconect() {
		PhotonNetwork.Disconnect();
	}
	/// <summary>
	/// Photon calls this after any disconnect, not only one started by chooseserverondisconect.
	/// </summary>
	void OnDisconnectedFromPhoton() {
		ConnectMenu.chooseserve = false;
		lob.SetActive(false);
	}
}
