/*
 * Spawns a room-owned networked vehicle at this transform, links the vehicle back here and sets
 * its team name; on the master client it respawns the vehicle after destruction.
 */
using UnityEngine;

public class VehicleSpawn : MonoBehaviour {
    public GameObject VehicleToSpawn;

    public float TimeToRespawnAfterDestroy = 10f;
    float timer;

    bool Destroyed;
    int LastSavedTeam;

    public void Spawn(int team)
    {
        LastSavedTeam = team;
        Destroyed = false;

        // Only the master client can create scene objects, which belong to the room rather than to
        // a player.
        GameObject vehicle = PhotonNetwork.InstantiateSceneObject(VehicleToSpawn.name, transform.position, transform.rotation, 0,null);
        VehicleBehaviour vBehaviour = vehicle.GetComponent<VehicleBehaviour>();
        HelicopterBehaviour heliBehaviour = vehicle.GetComponent<HelicopterBehaviour>();

        if (vBehaviour != null)
        {
            vBehaviour.origin = GetComponent<VehicleSpawn>();
            if (team == 0)
            {
                vBehaviour.teamName = RoomMultiplayerMenu.instance.team_1.teamName;
            }
            else
            {
                vBehaviour.teamName = RoomMultiplayerMenu.instance.team_2.teamName;
            }
        }

        if (heliBehaviour != null)
        {
            heliBehaviour.origin = GetComponent<VehicleSpawn>();
            if (team == 0)
            {
				heliBehaviour.teamName = RoomMultiplayerMenu.instance.team_1.teamName;
            }
            else
            {
				heliBehaviour.teamName = RoomMultiplayerMenu.instance.team_2.teamName;
            }
        }
    }

    void Update()
    {
        if (!PhotonNetwork.isMasterClient)
            return;

        bool noVehicleNearby = true;
        for(int i=0; i<VehicleHandler.instance.Vehicles.Count; i++)
        {
            // Any registered vehicle within 10 units blocks respawn.
            if(Vector3.Distance(VehicleHandler.instance.Vehicles[i].transform.position,transform.position) <= 10)
            {
                noVehicleNearby = false;
                break;
            }
        }

        // The timer runs whether or not anything was destroyed and resets every period, so respawn
        // waits for a period's end with the point clear. Example: with the default 10 s, a vehicle
        // sitting at the point at the first check delays respawn to 20 s.
        timer += Time.deltaTime;

        if (timer >= TimeToRespawnAfterDestroy)
        {
            if (noVehicleNearby && Destroyed)
                Spawn(LastSavedTeam);

            timer = 0;
        }        
    }

    public void NotifyVehicleDestroyed()
    {
        if(PhotonNetwork.isMasterClient)
        {
            timer = 0;
            Destroyed = true;
        }
    }
}
