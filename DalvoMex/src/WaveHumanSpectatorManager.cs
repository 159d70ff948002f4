/*
 * Lets a dead player in wave mode watch living survivors by turning on the camera under each
 * survivor's first child, together with a HUD. Survivors are added and removed through
 * PlayerSpawned and PlayerDied, and entries Unity has destroyed test false and are dropped where
 * they are met. With no survivor left, OnEnable hands over to the zombie spectator manager and
 * Update ends the game.
 */
using UnityEngine;
using System.Collections.Generic;

public class WaveHumanSpectatorManager : MonoBehaviour
{
    public List<GameObject> players = new List<GameObject>();
    public GameObject HUD;
    GameObject curCam;
    public int curPlayer;

    public static WaveHumanSpectatorManager instance;

    void Awake()
    {
        // Outside the WaveZombies mode the component removes itself, so instance is set only in
        // that mode.
        if (PhotonNetwork.room.customProperties["GameMode"].ToString() == "WaveZombies")
        {
            instance = this;
        }
        else
        {
            Destroy(this);
        }
    }

    void OnEnable()
    {
        IngameInterface.instance.SetScreen(-1);
        GameResources.instance.CursorLocked = false;
        // A destroyed first entry is removed and OnEnable runs again until a live survivor is
        // found or the list is empty.
        if (players.Count != 0)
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
                players.RemoveAt(0);
                OnEnable();
            }
        }
        else
        {
            SwitchToZombie();
        }
    }

    void OnDisable()
    {
        if(curCam)
            curCam.SetActive(false);
        if(HUD)
            HUD.SetActive(false);
    }

    public void PlayerSpawned(GameObject player)
    {
        // Null or destroyed objects and duplicates are ignored.
        if (player)
            if (!players.Contains(player))
                players.Add(player);
    }
    public void PlayerDied(GameObject g)
    {
        if (g)
        players.Remove(g);
    }

    public void SwitchToZombie()
    {
        base.enabled = false;
        WaveZombieSpectatorManager.instance.enabled = true;
    }
    /// <summary>
    /// True while Switch runs, so Update does not pick a camera in the middle of a switch.
    /// </summary>
    bool switching;
    /// <summary>
    /// Moves to the next survivor, wrapping to index 0. Destroyed entries are dropped and the move
    /// is retried; with none left it stays (Update then ends the game).
    /// </summary>
    public void Switch()
    {
        switching = true;
        if (curPlayer + 1 < players.Count)
        {
            if (players[curPlayer + 1])
            {
                curCam.SetActive(false);
                curPlayer++;
                curCam = players[curPlayer].transform.GetChild(0).gameObject;
                curCam.SetActive(true);
            }
            else
            {
                players.RemoveAt(curPlayer + 1);
                Switch();
            }
        }
        else if (players.Count != 0)
        {
            if (players[0])
            {
                curCam.SetActive(false);
                curPlayer = 0;
                curCam = players[curPlayer].transform.GetChild(0).gameObject;
                curCam.SetActive(true);
            }
            else
            {
                players.RemoveAt(0);
                Switch();
            }
        }
        switching = false;
    }

    void Update()
    {
        // With no survivors left, spectating stops, the room camera is restored and the room
        // menu's game over runs.
        if (players.Count == 0)
        {
            enabled = false;
            IngameInterface.instance.SetScreen(-1);
            GameResources.instance.CursorLocked = false;
            RoomMultiplayerMenu.instance.roomCamera.SetActive(true);
            RoomMultiplayerMenu.instance.GameOver();
            return;
        }
        if (!switching)
        {
            // If the watched camera is gone, the view falls back to the first survivor; a
            // destroyed first entry is removed and the next frame tries again.
            if (!curCam)
            {
                if (players.Count != 0)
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
                else
                {
                    SwitchToZombie();
                }
            }
        }
    }

}
