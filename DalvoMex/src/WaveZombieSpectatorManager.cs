/*
 * Lets a spectator in WaveZombies view one zombie at a time by enabling the first child of the
 * tracked object as its camera. Zombies join the list by PhotonView id and leave it on death.
 * Destroyed entries are removed whenever they are reached. With no zombie left, control passes to
 * WaveHumanSpectatorManager, and Update ends the game once that manager has no players.
 */
using UnityEngine;
using System.Collections.Generic;

public class WaveZombieSpectatorManager : MonoBehaviour {
	public List<GameObject> players = new List<GameObject>();
	public GameObject HUD;
	GameObject curCam;
	public int curPlayer;

	public static WaveZombieSpectatorManager instance;

	bool switching = false;

	void Awake () {
		// In any other mode the component removes itself and instance is not assigned here.
		if (PhotonNetwork.room.customProperties["GameMode"].ToString() == "WaveZombies") {
			instance = this;
		} else {
			Destroy (this);
		}
	}

	void OnEnable () {
		IngameInterface.instance.SetScreen(-1);
		GameResources.instance.CursorLocked = false;
		if (players.Count > 0)
		{
			if (players[0])
			{
				curPlayer = 0;
				curCam = players[curPlayer].transform.GetChild(0).gameObject;
				curCam.SetActive(true);
				HUD.SetActive(true);	
			}
			else
			{
				// Drop the destroyed entry and retry, so [null, A] ends up viewing A at index 0.
				players.RemoveAt(0);
				OnEnable();
			}
		}
		else {
			SwitchToHuman();
		}
	}

	void OnDisable () {
		if (curCam) {
			curCam.SetActive(false);
		}
		HUD.SetActive(false);
	}

	/// <summary>
	/// If the lookup or its gameObject access throws, the exception is swallowed and nothing is
	/// added.
	/// </summary>
	public void ZombieSpawned (int id) {
		try {
			players.Add(PhotonView.Find(id).gameObject);
		}
		catch {}
	}

	public void ZombieDied (GameObject g) {
		players.Remove(g);
	}

	public void SwitchToHuman () {
		enabled = false;
		WaveHumanSpectatorManager.instance.enabled = true;
	}

	public void Switch ()
	{
		// While true, Update leaves curCam alone during the switch.
		switching = true;
		// After the last entry the view wraps to index 0; with no entry left it stays.
		if (curPlayer + 1 < players.Count) {
			if (players [curPlayer + 1]) {
				curCam.SetActive (false);
				curPlayer++;
				curCam = players [curPlayer].transform.GetChild (0).gameObject;
				curCam.SetActive (true);
			} else {
				// Removal shifts the following entry into curPlayer + 1, so the recursive call
				// retries that same slot.
				players.RemoveAt(curPlayer + 1);
				Switch();
			}
		}
		else if (players.Count != 0)
		if (players [0]) {
			curCam.SetActive (false);
			curPlayer = 0;
			curCam = players [curPlayer].transform.GetChild (0).gameObject;
			curCam.SetActive (true);
		} 
		else {
			players.RemoveAt(0);
			Switch();
		}
		switching = false;
	}
	
	void Update () {
		// This check runs every frame, so GameOver is called on each frame while the human list
		// stays empty.
		if (WaveHumanSpectatorManager.instance.players.Count == 0) {
			IngameInterface.instance.SetScreen(-1);
			GameResources.instance.CursorLocked = false;
			RoomMultiplayerMenu.instance.roomCamera.SetActive(true);
			RoomMultiplayerMenu.instance.GameOver();
		}
		if (!switching) {
			// A destroyed camera reads as null. Without a switch in progress, the first entry
			// takes over; a null first entry is removed, and the next frame retries.
			if (! curCam) {
				if (players.Count > 0)
				{
					if (players[0])
					{
						curPlayer = 0;
						curCam = players[curPlayer].transform.GetChild(0).gameObject;
						curCam.SetActive(true);	
					}
					else
					{
						players.RemoveAt(0);
					}
				}
				else {
					SwitchToHuman();
				}
			}
		}
	}
}
