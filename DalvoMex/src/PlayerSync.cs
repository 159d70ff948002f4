/*
 * Tracks which player sits in which vehicle, by PhotonView ID, in a static map shared by every
 * instance. The master client sends the whole map to each player who joins. It travels as a flat
 * int array of player and vehicle ID pairs, and the receiver replays it through each player's
 * PlayerNetworkController.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerSync : Photon.MonoBehaviour
{
    private static Dictionary<int, int> playersInVehicle = new Dictionary<int, int>();
    
    public static Dictionary<int, int> GetPlayersInVehicle()
    {
        return playersInVehicle;
    }

    /// <summary>
    /// Any earlier entry is replaced, so a player maps to at most one vehicle.
    /// </summary>
    public static void AddToList(int playerViewId, int vehicleViewId)
    {
        if (playersInVehicle.ContainsKey(playerViewId))
        {
            playersInVehicle.Remove(playerViewId);
        }

        playersInVehicle.Add(playerViewId, vehicleViewId);
    }

    public static void RemoveFromList(int playerViewId)
    {
        if (playersInVehicle.ContainsKey(playerViewId))
        {
            playersInVehicle.Remove(playerViewId);
        }
    }

    public static bool HasVehicle(int playerViewId)
    {
        return playersInVehicle.ContainsKey(playerViewId);
    }

    void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        if (PhotonNetwork.isMasterClient)
        {
            SendPlayersInVehicle(newPlayer);
        }
    }

    private void SendPlayersInVehicle(PhotonPlayer newPlayer)
    {
        // Flattens the map into pairs; for example {12:40, 15:41} becomes [12, 40, 15, 41].
        List<int> playersInVehicleList = new List<int>(playersInVehicle.Count * 2);

        foreach (int playerViewId in playersInVehicle.Keys)
        {
            playersInVehicleList.Add(playerViewId);

            int vehicleViewId = -1;
            playersInVehicle.TryGetValue(playerViewId, out vehicleViewId);

            playersInVehicleList.Add(vehicleViewId);
        }

        photonView.RPC("InitPlayersInVehicleList", newPlayer, playersInVehicleList.ToArray());
    }

    [PunRPC]
    public void InitPlayersInVehicleList(int[] playersInVehicleArray)
    {
        if (playersInVehicleArray == null)
        {
            return;
        }

        // Reads two entries per pass. The i + 1 bound drops a trailing unpaired value, and players
        // whose view or controller is not found are skipped.
        for (int i = 0; i + 1 < playersInVehicleArray.Length; i++)
        {
            int playerViewId = playersInVehicleArray[i];
            i++;

            int vehicleViewId = playersInVehicleArray[i];

            PhotonView playerPhotonView = PhotonView.Find(playerViewId);
            if (playerPhotonView == null)
            {
                continue;
            }

            PlayerNetworkController playerController = playerPhotonView.GetComponent<PlayerNetworkController>();
            if (playerController == null)
            {
                continue;
            }

            playerController.SetOnVehicle(playerPhotonView.ownerId, vehicleViewId);
        }
    }
}
