/*
 * Controls the in-game singleplayer tab menu. Show opens it and unlocks the cursor. Tab or
 * Continue closes it, restores normal time, shows the weapons grid and locks the cursor again.
 * DisConn leaves any vehicle, leaves the Photon room and loads a menu scene after one real-time
 * second.
 */
using DalvoMex.Utilities.Unity.Singleton;
using UnityEngine;

public class tabmenusp : Singleton<tabmenusp>
{
    public void Start()
    {
        // Reading Instance caches this object before it is deactivated; FindObjectOfType skips
        // inactive objects, so a first read after this point would return null.
        _ = tabmenusp.Instance;
        gameObject.SetActive(false);
    }

    public void Show()
    {
        gameObject.SetActive(true);
        GameResources.instance.CursorLocked = false;
    }

    public void Continue()
    {
        // Show does not change the time scale, so this resets whatever scale was set elsewhere
        // while the menu was open.
        Time.timeScale = 1;
        SinglePlayerGameManager.Instance.weaponsAvailableGrid.SetActive(true);
        gameObject.SetActive(false);
        GameResources.instance.CursorLocked = true;
    }

    public void Update()
    {
        if (gameObject.activeInHierarchy == true)
        {
            // The cursor is forced unlocked every frame while the menu is visible, overriding any
            // other code that locks it.
            GameResources.instance.CursorLocked = false;
            if (CFInput.GetKeyDown(KeyCode.Tab))
            {
                Continue();
            }
        }
    }

    public void DisConn()
    {
        StartCoroutine(_IngameDisconnect());
    }

    public System.Collections.IEnumerator _IngameDisconnect()
    {
        Feedback.ShowPopup("Loading...", 10);
        Feedback.instance.Loading.SetActive(true);
        // Any exception while exiting a vehicle is swallowed, so the disconnect still goes ahead.
        try
        {
            if (VehicleDetector.instance != null && VehicleDetector.instance.CurrentVehicle != null)
            {
                if (VehicleDetector.instance.CurrentVehicle.GetComponent<VehicleBehaviour>() != null)
                {
                    VehicleDetector.instance.CurrentVehicle.GetComponent<VehicleBehaviour>().ExitVehicle();
                }

                if (VehicleDetector.instance.CurrentVehicle.GetComponent<HelicopterBehaviour>() != null)
                {
                    VehicleDetector.instance.CurrentVehicle.GetComponent<HelicopterBehaviour>().ExitVehicle();
                }
            }
        }
        catch
        {
        }
        // Real-time waiting keeps the one-second delay even if the time scale is 0 while the menu
        // is open.
        yield return new WaitForSecondsRealtime(1f);
        PhotonNetwork.LeaveRoom();
        // The target scene depends on whether a singleplayer game manager is present.
        if (SinglePlayerGameManager.Instance)
        {
            Application.LoadLevel("Singleplayer menu");
        }
        else
        {
            Application.LoadLevel("Main");
        }
        Time.timeScale = 1f;
    }
}
