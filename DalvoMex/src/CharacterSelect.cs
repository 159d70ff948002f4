/*
 * Drives one character button on a selection screen. The chosen character for each side is kept in
 * PlayerPrefs under keys such as Team1_SelectedCharacter, and the button compares its prefab's
 * name against them. Awake seeds defaults for the current game mode. FixedUpdate sets the lock
 * overlay and the selected or unselected icon on every physics step. Select, called from the
 * button, writes this prefab's name into the key that characterTeam picks.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CharacterSelect : MonoBehaviour
{
    public GameObject characterPrefab;
    public int characterTeam;
    public bool isDefault;
    public int levelReq;
    public Sprite selected;
    public Sprite unselected;
    public Sprite locked;
    public Image Ico;
    public GameObject Lock;

	// Use this for initialization
	public void Awake ()
    {
	    // DM and TDM only fill keys that are absent, so a choice saved earlier is kept.
	    if (GameMode() == "DM" || GameMode() == "TDM")
        {
            if(PlayerPrefs.HasKey("Team1_SelectedCharacter") == false)
                PlayerPrefs.SetString("Team1_SelectedCharacter", "_Soldier (1)");
            if(PlayerPrefs.HasKey("Team2_SelectedCharacter") == false)
                PlayerPrefs.SetString("Team2_SelectedCharacter", "_BatGuys (1)");
            if (PlayerPrefs.HasKey("Humans_SelectedCharacter") == false)
                PlayerPrefs.SetString("Humans_SelectedCharacter", "_Soldier (1)");
        }
        else if (GameMode() == "Zombies")
        {
            // In Zombies mode the zombie key is overwritten on every Awake. The human key is
            // seeded only by a button marked isDefault, and only when that key is missing.
            PlayerPrefs.SetString("Zombies_SelectedCharacter", "_Zombies (1)");
            if (isDefault == true && PlayerPrefs.HasKey("Humans_SelectedCharacter") == false)
                PlayerPrefs.SetString("Humans_SelectedCharacter", characterPrefab.name);
        }
        else if (GameMode() == "WaveZombies")
            if (isDefault == true && PlayerPrefs.HasKey("Humans_SelectedCharacter") == false)
                PlayerPrefs.SetString("Humans_SelectedCharacter", characterPrefab.name);
    }

    // The room's mode; in the lobby, where there is no room, the mode chosen there.
    static string GameMode()
    {
        if (PhotonNetwork.room == null)
            return ConnectMenu.instance.gameMode;
        return (string)PhotonNetwork.room.customProperties["GameMode"];
    }

    void FixedUpdate ()
    {
        // A locked button returns before the icon update, so its sprite keeps its last value.
        // Example: levelReq 5 with account level 3 shows the lock; at level 5 it does not.
        if(levelReq > Authentication.instance.MyAccount.level)
        {
            Lock.SetActive(true);
            return;
        }
        else
        {
            Lock.SetActive(false);
        }
        // Which keys count as selected depends on the mode: DM and WaveZombies read the human key,
        // TDM reads either team key, and Zombies reads the zombie or human key.
        if (GameMode() == "DM" && PlayerPrefs.GetString("Humans_SelectedCharacter") == characterPrefab.name)
        {
            Ico.sprite = selected;
        }
        else if (GameMode() == "TDM" && (PlayerPrefs.GetString("Team1_SelectedCharacter") == characterPrefab.name || PlayerPrefs.GetString("Team2_SelectedCharacter") == characterPrefab.name))
        {
            Ico.sprite = selected;
        }
        else if (GameMode() == "Zombies" && (PlayerPrefs.GetString("Zombies_SelectedCharacter") == characterPrefab.name || PlayerPrefs.GetString("Humans_SelectedCharacter") == characterPrefab.name))
        {
            Ico.sprite = selected;
        }
        else if (GameMode() == "WaveZombies" && PlayerPrefs.GetString("Humans_SelectedCharacter") == characterPrefab.name)
            Ico.sprite = selected;
        else
        {
            Ico.sprite = unselected;
        }
	}

    public void Select()
    {
        // Team codes are 1 and 2 for the two teams, 3 for humans and 4 for zombies. A character
        // that is already selected is not written again and shows no popup.
        if ((characterTeam == 1 && PlayerPrefs.GetString("Team1_SelectedCharacter") == characterPrefab.name) || (characterTeam == 2 && PlayerPrefs.GetString("Team2_SelectedCharacter") == characterPrefab.name) || (characterTeam == 4 && PlayerPrefs.GetString("Zombies_SelectedCharacter") == characterPrefab.name) || (characterTeam == 3 && PlayerPrefs.GetString("Humans_SelectedCharacter") == characterPrefab.name))
        {
            if (transform.parent.parent.parent.parent.name != IngameInterface.instance.InitalCharacterChooserZombies.name)
            {
                return;
            }
        }
        else
        {
            // Too low a rank shows the requirement and saves nothing.
            if(levelReq > Authentication.instance.MyAccount.level)
            {
                Feedback.ShowPopup("Requirement:\nRank " + levelReq, 1.0f);
                return;
            }
            // Any characterTeam other than 1, 2 or 3 is stored as the zombie choice.
            if (characterTeam == 1)
            {
                PlayerPrefs.SetString("Team1_SelectedCharacter", characterPrefab.name);
            }
            else if (characterTeam == 2)
            {
                PlayerPrefs.SetString("Team2_SelectedCharacter", characterPrefab.name);
            }
            else if(characterTeam == 3)
            {
                PlayerPrefs.SetString("Humans_SelectedCharacter", characterPrefab.name);
            }
            else
            {
                PlayerPrefs.SetString("Zombies_SelectedCharacter", characterPrefab.name);
            }

            // The choice is saved immediately. Outside the Main scene, and when the button is not
            // four parents under the zombie chooser, a popup says it applies after respawn.
            if (SceneManager.GetActiveScene().name != "Main" && transform.parent.parent.parent.parent.name != IngameInterface.instance.InitalCharacterChooserZombies.name)
                Feedback.ShowPopup("Your changes will take effect after you respawn.", 1.0f);
        }
    }
}
