/*
 * Each LateUpdate keeps one Nameplate per remote player actor in GameResources.PlayerActors. It
 * creates plates for new players, relinks plates whose actor went missing, and deletes plates
 * whose player has left PhotonNetwork.playerList. It then shows each plate only when its actor's
 * collider is in the main camera's view and, if OnlyViewTeammates is set, only for the local
 * player's team.
 */
using System.Collections.Generic;
using UnityEngine;

public class NameplatesHandler : MonoBehaviour {
    public static NameplatesHandler instance;

    public GameObject NameplatePrefab;
    public List<Nameplate> NamePlates = new List<Nameplate>();
    public bool OnlyViewTeammates = true;

	// Use this for initialization
	void Awake () {
        instance = this;
	}
	
	// Update is called once per frame
	void LateUpdate () {

        for (int x = 0; x < GameResources.instance.PlayerActors.Count; x++)
        {
            // Plates are matched by player name, so two players with the same name share a single
            // plate.
            Nameplate nameplate = NamePlates.Find(n => n.player.name == GameResources.instance.PlayerActors[x].photonView.owner.name);

            if (nameplate == null)
            {
                PhotonPlayer owner = System.Array.Find(PhotonNetwork.playerList, p => p.name == GameResources.instance.PlayerActors[x].photonView.owner.name);
                // The local player never gets a plate, and no plate is made when no listed player
                // has that name.
                if (owner != null && owner != PhotonNetwork.player)
                {
                    Nameplate newNameplate = new Nameplate();
                    newNameplate.player = owner;
                    newNameplate.controller = GameResources.instance.PlayerActors[x];
                    GameObject plateUi = Instantiate(NameplatePrefab, Vector3.zero, Quaternion.identity);
                    newNameplate.plateUI = plateUi.GetComponent<NameplateBehaviour>();
                    newNameplate.plateUI.transform.SetParent(transform);
                    newNameplate.plateUI.transform.SetAsLastSibling();
                    newNameplate.plateUI.controller = GameResources.instance.PlayerActors[x].transform;
                    NamePlates.Add(newNameplate);
                }
            }else
            {
                // A destroyed actor compares equal to null; the plate is relinked to whichever
                // actor the same PhotonPlayer now owns, and the last match found wins.
                if (nameplate.controller == null)
                {
                    for (int i = 0; i < GameResources.instance.PlayerActors.Count; i++)
                    {
                        if (nameplate.player == GameResources.instance.PlayerActors[i].photonView.owner)
                        {
                            nameplate.controller = GameResources.instance.PlayerActors[i];
                            nameplate.plateUI.controller = GameResources.instance.PlayerActors[i].transform;
                        }
                    }
                }
            }
        }

        // Iterating backwards lets entries be removed without skipping the next one.
        for (int i = NamePlates.Count - 1; i >= 0; i--)
        {
            bool exist = false;

            for (int x = 0; x < PhotonNetwork.playerList.Length; x++)
            {
                if (PhotonNetwork.playerList[x].name == NamePlates[i].player.name)
                {
                    exist = true;
                }
            }

            if (!exist)
            {
                Destroy(NamePlates[i].plateUI.gameObject);
                NamePlates.Remove(NamePlates[i]);
            }
        }

        for(int i=0;i<NamePlates.Count;i++)
        {
            if(NamePlates[i].controller != null)
            {
                // Plates with no controller skip this step and keep their previous active state.
                if(CanBeSeenByCamera(NamePlates[i].controller.gameObject))
                {
                    if (OnlyViewTeammates)
                    {
                        // Teams are compared through the TeamName custom property, and two missing
                        // values count as the same team.
                        if((string)NamePlates[i].player.customProperties["TeamName"] == (string)PhotonNetwork.player.customProperties["TeamName"])
                        {
                            NamePlates[i].plateUI.gameObject.SetActive(true);
                        }else
                        {
                            NamePlates[i].plateUI.gameObject.SetActive(false);
                        }
                    }else
                    {
                        NamePlates[i].plateUI.gameObject.SetActive(true);
                    }
                }else
                {
                    NamePlates[i].plateUI.gameObject.SetActive(false);
                }
            }
        }
	}

    /// <summary>
    /// True when the object's collider bounds touch the main camera's frustum. Occlusion is not
    /// tested, there must be a Collider, and the result is false when there is no main camera.
    /// </summary>
    public bool CanBeSeenByCamera(GameObject obj)
    {
        if(Camera.main == null)
        {
            return false;
        }

        Plane[] planes = GeometryUtility.CalculateFrustumPlanes(Camera.main);

        if(GeometryUtility.TestPlanesAABB(planes, obj.GetComponent<Collider>().bounds))
        {
            return true;
        }
        return false;
    }
}

/// <summary>
/// Links a Photon player to its networked actor and its UI plate.
/// </summary>
[System.Serializable]
public class Nameplate
{
    public PhotonPlayer player;
    public PlayerNetworkController controller;
    public NameplateBehaviour plateUI;
}
