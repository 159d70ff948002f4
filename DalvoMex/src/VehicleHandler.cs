/*
 * Multiplayer registry of vehicle spawn points and live vehicles; it stays inactive in
 * single-player and zombie modes, and on the master client Start spawns one vehicle per point.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class VehicleSpawnPoint
{
    public Transform point;
    public bool IsBusy;
    /// <summary>
    /// 0 gives the spawned vehicle the first team's name; any other value gives it the second.
    /// </summary>
    [Range(0,1)]
    public int team;
}

public class VehicleHandler : MonoBehaviour {
    public List<VehicleSpawnPoint> SpawnPoints = new List<VehicleSpawnPoint>();
    public List<VehicleDamage> Vehicles = new List<VehicleDamage>();

    public static VehicleHandler instance;

	// Use this for initialization
	void Awake () {
        if (ConnectMenu.instance.gameMode.Contains ("Sp")) {
			// A disabled MonoBehaviour never receives Start, and instance stays unassigned.
			this.enabled = false;
			return;
		}

        instance = this;
	}

    void Start()
    {
        if ((string)PhotonNetwork.room.customProperties["GameMode"] == "Zombies" || 
            (string)PhotonNetwork.room.customProperties["GameMode"] == "WaveZombies")
        {
            this.gameObject.SetActive(false);
            return;
        }

        if (PhotonNetwork.isMasterClient)
            InitializeSpawner();
    }

    public void InitializeSpawner()
    {
        foreach(VehicleSpawnPoint p in SpawnPoints)
        {
            p.point.GetComponent<VehicleSpawn>().Spawn(p.team);
            p.IsBusy = true;
        }
    }

    void OnDrawGizmos()
    {
        for (int i = 0; i < SpawnPoints.Count; i++)
        {
            Gizmos.color = Color.yellow;
            // Each point draws as a yellow 1-unit sphere with a 5-unit upward line; every point
            // must be assigned.
            Gizmos.DrawWireSphere(SpawnPoints[i].point.position, 1f);
            Gizmos.DrawLine(SpawnPoints[i].point.position,SpawnPoints[i].point.position + Vector3.up * 5f);
        }
    }
}
