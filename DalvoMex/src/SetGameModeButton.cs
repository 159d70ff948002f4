/*
 * Selects the game mode for the lobby when its button is clicked. It shows or hides the lobby
 * options that fit the mode, stores the mode in ConnectMenu, checks itself and unchecks every
 * other button, and saves the choice to PlayerPrefs. The buttons behave like a radio group by
 * finding each other at click time.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ExitGames.Client.Photon;
using UnityEngine.SceneManagement;
// Controls what mode will be played

public class SetGameModeButton : MonoBehaviour, IPointerClickHandler
{
    public string ModeToSet = "TDM";
    public GameObject check;
    public void OnPointerClick(PointerEventData data)
    {

        // SHowhide stuff
        if (ModeToSet == "Zombies" || ModeToSet == "WaveZombies")
        {

            LobbyInterface.instance.MaxPlayers.gameObject.SetActive(false);
            LobbyInterface.instance.RoundTime.gameObject.SetActive(false);

            // Both wave options are hidden first and turned back on only for WaveZombies, so plain
            // Zombies ends with them off.
            LobbyInterface.instance.maxAiPerPlayerOptions.SetActive(false);
            LobbyInterface.instance.waveMaxPlayers.SetActive(false);

            if (ModeToSet == "WaveZombies")
            {
                LobbyInterface.instance.waveMaxPlayers.SetActive(true);
                LobbyInterface.instance.maxAiPerPlayerOptions.SetActive(true);
            }

            LobbyInterface.instance.humanAiPerPlayerOption.SetActive(false);
        }
        else
        {

            LobbyInterface.instance.waveMaxPlayers.SetActive(false);
            LobbyInterface.instance.maxAiPerPlayerOptions.SetActive(false);

            LobbyInterface.instance.MaxPlayers.gameObject.SetActive(true);
            LobbyInterface.instance.RoundTime.gameObject.SetActive(true);

            LobbyInterface.instance.humanAiPerPlayerOption.SetActive(true);
        }


        ConnectMenu.instance.gameMode = ModeToSet;

        check.SetActive(true);
        // This runs on every click and unchecks each other instance, so only the clicked button
        // stays marked.
        foreach (SetGameModeButton bttn in FindObjectsOfType<SetGameModeButton>())
        {

            if (bttn != this)
            {
                bttn.check.SetActive(false);
            }
        }
        PlayerPrefs.SetString("LastSelectedGameMode", ModeToSet);


    }
}
