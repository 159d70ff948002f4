/*
 * Keeps this object active only inside a Photon room whose "GameMode" property is "TDM", "DM" or
 * "YouVsBots"; outside any room, or in any other mode, it deactivates itself once, at Start.
 */
using UnityEngine;

public class DisableIfNotTDMOrDM : MonoBehaviour
{
    public void Start()
    {
        if (PhotonNetwork.room != null)
        {
            if (PhotonNetwork.room.customProperties["GameMode"].ToString() == "TDM" || PhotonNetwork.room.customProperties["GameMode"].ToString() == "DM" || PhotonNetwork.room.customProperties["GameMode"].ToString() == "YouVsBots")
            {
                gameObject.SetActive(true);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
