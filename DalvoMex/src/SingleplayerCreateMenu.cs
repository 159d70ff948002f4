/*
 * Builds the singleplayer setup screen from unlock lists kept in PlayerPrefs and records the
 * player's choices on ConnectMenu.instance. Awake settles the enemy type, then RefreshUnlocks
 * seeds missing PlayerPrefs keys, loads the unlocked modes and enemies, and restores the last mode
 * and enemy through each button's SetSelectedOnStart. Those flags then decide which check marks
 * show, and padlocks mark locked entries. After that, SetGameMode, SetEnemy and SetScreen respond
 * to clicks, while Start and SetMatchValues parse the numbers typed into the match text fields
 * into ConnectMenu.
 */
using DalvoMex.Utilities.Unity.Singleton;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SingleplayerCreateMenu : Singleton<SingleplayerCreateMenu>
{
    /// <summary>
    /// Holds the mode name only after SetGameMode has accepted it as unlocked; SetMatchValues
    /// switches on it.
    /// </summary>
    public string gameMode;
    public string selectedMap;

    public MenuButton spObjectButton;
    public MenuButton spKillsButton;
    public MenuButton spTimeButton;
    public MenuButton spWaveButton;

    public GameObject Main;
    public GameObject Maps;

    public GameObject FindObjectModText;
    public GameObject GetNumberOfKillsModText;
    public GameObject TimeModText;
    public GameObject WaveModText;

    public GameObject matchTimeText;
    public GameObject objectsToFindText;
    public GameObject zombiesToKillText;
    public GameObject maxAiPerPlayerText;

    /// <summary>
    /// These are semicolon-separated lists with a trailing ';', so splitting them leaves an empty
    /// string as the last entry (the mode list gives four names plus "").
    /// </summary>
    public string defaultUnlockedMap = "MotelSP;HoleSP;CampingSP;PetrolStationSP;TheEndSP;TitanicSP;";
    public string defaultUnlockedMode = "SpFind Object;SpKill a number of zombies;SpWave;SpTime;";
    public string defaultUnlockedEnemy = "Zombies;Humans;ImZombie;";

    /// <summary>
    /// The names in these lists are matched against SingleplayerGameMode.name, so entries in the
    /// inspector must be spelled exactly as they are stored.
    /// </summary>
    public List<string> unlockedGameModes = new List<string>();
    public List<string> unlockedEnemys = new List<string>();

    public SingleplayerGameMode[] singleplayerGameModes;
    /// <summary>
    /// The enemy selection code below uses positions in this array: index 0 is treated as Zombies,
    /// 1 as Humans and 2 as ImZombie.
    /// </summary>
    public SingleplayerGameMode[] singlePlayerEnemys;

    /// <summary>
    /// The enemy type is filled in before RefreshUnlocks, which builds PlayerPrefs keys from it; a
    /// value already set on ConnectMenu is kept.
    /// </summary>
    void Awake()
    {
        if (string.IsNullOrEmpty(ConnectMenu.instance.enemyType))
        {
            if (PlayerPrefs.HasKey("LastSpEnemy"))
            {
                ConnectMenu.instance.enemyType = PlayerPrefs.GetString("LastSpEnemy");
            }
            else
            {
                ConnectMenu.instance.enemyType = "Zombies";
            }
        }

        RefreshUnlocks();
    }

    public void RefreshUnlocks()
    {
        // Only the mode list is reset here; unlockedEnemys keeps its entries, so each call appends
        // the enemies again, and the Contains checks below give the same result either way.
        unlockedGameModes = new List<string>(0);
        foreach (SingleplayerGameMode enemy in singlePlayerEnemys)
        {
            foreach (SingleplayerGameMode mode in singleplayerGameModes)
            {
                // The key joins enemy and mode names, for example "Zombies" and "SpWave" give
                // "ZombiesSpWaveUnlockedMaps", which SingleplayerMapSlot reads back; each existing
                // key is left untouched.
                if (!PlayerPrefs.HasKey(enemy.name + mode.name + "UnlockedMaps"))
                {
                    PlayerPrefs.SetString(enemy.name + mode.name + "UnlockedMaps", defaultUnlockedMap);
                }
            }
        }

        // On the first run for this enemy the stored defaults are seeded and the lists take them.
        if (!PlayerPrefs.HasKey(ConnectMenu.instance.enemyType + "UnlockedGameModes"))
        {
            PlayerPrefs.SetString(ConnectMenu.instance.enemyType + "UnlockedGameModes", defaultUnlockedMode);
            unlockedGameModes.AddRange(defaultUnlockedMode.Split(";".ToCharArray()));
            if (!PlayerPrefs.HasKey("UnlockedEnemys"))
            {
                PlayerPrefs.SetString("UnlockedEnemys", defaultUnlockedEnemy);
            }
            unlockedEnemys.AddRange(PlayerPrefs.GetString("UnlockedEnemys").Split(";".ToCharArray()));
        }
        else
        {
            // If "UnlockedEnemys" was never stored, GetString returns an empty string, so this
            // adds one empty entry and every enemy shows as locked.
            foreach (string s in PlayerPrefs.GetString("UnlockedEnemys").Split(";".ToCharArray()))
            {
                unlockedEnemys.Add(s);
            }

            foreach (string s in PlayerPrefs.GetString(ConnectMenu.instance.enemyType + "UnlockedGameModes").Split(";".ToCharArray()))
            {
                unlockedGameModes.Add(s);
            }
        }

        if (PlayerPrefs.HasKey("LastSpMode"))
        {
            // An unrecognised stored name matches no case and leaves all four buttons' flags
            // unchanged.
            switch (PlayerPrefs.GetString("LastSpMode"))
            {
                case "SpFind Object":
                    spObjectButton.SetSelectedOnStart = true;
                    spKillsButton.SetSelectedOnStart = false;
                    spTimeButton.SetSelectedOnStart = false;
                    spWaveButton.SetSelectedOnStart = false;
                    break;
                case "SpKill a number of zombies":
                    spObjectButton.SetSelectedOnStart = false;
                    spKillsButton.SetSelectedOnStart = true;
                    spTimeButton.SetSelectedOnStart = false;
                    spWaveButton.SetSelectedOnStart = false;
                    break;
                case "SpWave":
                    spObjectButton.SetSelectedOnStart = false;
                    spKillsButton.SetSelectedOnStart = false;
                    spTimeButton.SetSelectedOnStart = false;
                    spWaveButton.SetSelectedOnStart = true;
                    break;
                case "SpTime":
                    spObjectButton.SetSelectedOnStart = false;
                    spKillsButton.SetSelectedOnStart = false;
                    spTimeButton.SetSelectedOnStart = true;
                    spWaveButton.SetSelectedOnStart = false;
                    break;
            }
        }
        else
        {
            PlayerPrefs.SetString("LastSpMode", "SpFind Object");
            spObjectButton.SetSelectedOnStart = true;
            spKillsButton.SetSelectedOnStart = false;
            spTimeButton.SetSelectedOnStart = false;
            spWaveButton.SetSelectedOnStart = false;
        }

        // Select the last enemy the player selected in singleplayer
        if (PlayerPrefs.HasKey("LastSpEnemy"))
        {
            // An unrecognised stored enemy leaves every enemy button's flag unchanged.
            switch (PlayerPrefs.GetString("LastSpEnemy"))
            {
                case "Humans":
                    singlePlayerEnemys[1].button.GetComponent<MenuButton>().SetSelectedOnStart = true;
                    singlePlayerEnemys[0].button.GetComponent<MenuButton>().SetSelectedOnStart = false;
                    singlePlayerEnemys[2].button.GetComponent<MenuButton>().SetSelectedOnStart = false;
                    break;
                case "Zombies":
                    singlePlayerEnemys[0].button.GetComponent<MenuButton>().SetSelectedOnStart = true;
                    singlePlayerEnemys[1].button.GetComponent<MenuButton>().SetSelectedOnStart = false;
                    singlePlayerEnemys[2].button.GetComponent<MenuButton>().SetSelectedOnStart = false;
                    break;
                case "ImZombie":
                    singlePlayerEnemys[0].button.GetComponent<MenuButton>().SetSelectedOnStart = false;
                    singlePlayerEnemys[1].button.GetComponent<MenuButton>().SetSelectedOnStart = false;
                    singlePlayerEnemys[2].button.GetComponent<MenuButton>().SetSelectedOnStart = true;
                    break;
            }
        }
        else
        {
            // Only the first two enemy buttons are set here, so the third keeps its flag from the
            // scene.
            PlayerPrefs.SetString("LastSpEnemy", "Zombies");
            singlePlayerEnemys[0].button.GetComponent<MenuButton>().SetSelectedOnStart = true;
            singlePlayerEnemys[1].button.GetComponent<MenuButton>().SetSelectedOnStart = false;
        }

        foreach (SingleplayerGameMode mode in singleplayerGameModes)
        {
            // An unlocked entry shows its check only when its button is flagged to select on
            // start. A locked entry never gets its MenuButton enabled here, so it stays as the
            // scene set it.
            if (unlockedGameModes.Contains(mode.name))
            {
                if (mode.button.GetComponent<MenuButton>().SetSelectedOnStart)
                {
                    mode.check.SetActive(true);
                }

                mode.padlock.SetActive(false);
                mode.button.GetComponent<MenuButton>().enabled = true;
            }
            else
            {
                mode.check.SetActive(false);
                mode.padlock.SetActive(true);
            }
        }

        foreach (SingleplayerGameMode enemy in singlePlayerEnemys)
        {
            if (unlockedEnemys.Contains(enemy.name))
            {
                if (enemy.button.GetComponent<MenuButton>().SetSelectedOnStart)
                {
                    enemy.check.SetActive(true);
                }

                enemy.padlock.SetActive(false);
                enemy.button.GetComponent<MenuButton>().enabled = true;
            }
            else
            {

                enemy.check.SetActive(false);
                enemy.padlock.SetActive(true);
            }
        }

        // Clears the Zombies check when the current enemy type differs, since that check can come
        // from the stored LastSpEnemy rather than the enemy in use.
        if (ConnectMenu.instance.enemyType != "Zombies")
        {
            singlePlayerEnemys[0].check.SetActive(false);
        }
    }

    public void Start()
    {
        // Puts the starting values from the text fields into ConnectMenu for the first match,
        // whatever mode is later chosen.
        SetMatchValuesInit();
    }

    public void SetScreen(SingleplayerCreateMenuScreens screen)
    {
        switch (screen)
        {
            case SingleplayerCreateMenuScreens.Main:
                Main.SetActive(true);
                Maps.SetActive(false);
                break;

            case SingleplayerCreateMenuScreens.Maps:
                Main.SetActive(false);
                Maps.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// 0 and 1 map to Main and Maps, in the same order as the enum; any other number changes
    /// nothing.
    /// </summary>
    public void SetScreen(int screen)
    {
        switch (screen)
        {
            case 0:
                Main.SetActive(true);
                Maps.SetActive(false);
                break;

            case 1:
                Main.SetActive(false);
                Maps.SetActive(true);
                break;
        }
    }

    public void SetGameMode(string gameMode)
    {
        // Check marks move to any mode that is clicked, even a locked one. For example, clicking a
        // locked "SpTime" while "SpWave" is selected shows the SpTime check but keeps gameMode at
        // "SpWave", because only the unlocked-list loop below changes the selection.
        foreach (var mode in singleplayerGameModes)
        {
            if (mode.name == gameMode)
            {
                mode.check.SetActive(true);
            }
            else
            {
                mode.check.SetActive(false);
            }
        }

        foreach (var mode in unlockedGameModes)
        {
            if (mode == gameMode)
            {
                this.gameMode = gameMode;
                ConnectMenu.instance.gameMode = gameMode;

                switch (gameMode)
                {
                    case "SpFind Object":
                        FindObjectModText.SetActive(true);
                        GetNumberOfKillsModText.SetActive(false);
                        TimeModText.SetActive(false);
                        WaveModText.SetActive(false);
                        break;

                    case "SpKill a number of zombies":
                        FindObjectModText.SetActive(false);
                        GetNumberOfKillsModText.SetActive(true);
                        TimeModText.SetActive(false);
                        WaveModText.SetActive(false);
                        break;

                    case "SpTime":
                        FindObjectModText.SetActive(false);
                        GetNumberOfKillsModText.SetActive(false);
                        TimeModText.SetActive(true);
                        WaveModText.SetActive(false);
                        break;

                    case "SpWave":
                        FindObjectModText.SetActive(false);
                        GetNumberOfKillsModText.SetActive(false);
                        TimeModText.SetActive(false);
                        WaveModText.SetActive(true);
                        break;
                }
            }
        }
    }

    public void SetEnemy(string enemy)
    {
        // The enemy is taken without an unlock check, and neither LastSpEnemy nor the unlock lists
        // are updated here.
        ConnectMenu.instance.enemyType = enemy;
        foreach (var enemyEntry in singlePlayerEnemys)
        {
            if (enemy == enemyEntry.name)
            {
                enemyEntry.check.SetActive(true);
            }
            else
            {
                enemyEntry.check.SetActive(false);
            }
        }
    }

    /// <summary>
    /// int.Parse throws a FormatException if a field holds anything other than an integer,
    /// including empty text; maxAi is not set here.
    /// </summary>
    void SetMatchValuesInit()
    {
        ConnectMenu.instance.objectsToFind = int.Parse(objectsToFindText.GetComponent<Text>().text);
        ConnectMenu.instance.zombiesToKill = int.Parse(zombiesToKillText.GetComponent<Text>().text);
        ConnectMenu.instance.MatchTime = int.Parse(matchTimeText.GetComponent<Text>().text);
    }

    /// <summary>
    /// Only the value used by the current mode is updated, and the other values in ConnectMenu stay
    /// as they were. A null or unknown gameMode updates nothing.
    /// </summary>
    public void SetMatchValues()
    {
        switch (gameMode)
        {
            case "SpFind Object":
                ConnectMenu.instance.objectsToFind = int.Parse(objectsToFindText.GetComponent<Text>().text);
                break;

            case "SpKill a number of zombies":
                ConnectMenu.instance.zombiesToKill = int.Parse(zombiesToKillText.GetComponent<Text>().text);
                break;

            case "SpWave":
                ConnectMenu.instance.maxAi = int.Parse(maxAiPerPlayerText.GetComponent<Text>().text);
                break;

            case "SpTime":
                ConnectMenu.instance.MatchTime = int.Parse(matchTimeText.GetComponent<Text>().text);
                break;
        }
    }

    public enum SingleplayerCreateMenuScreens
    {
        Main,
        Maps
    }

    [System.Serializable]
    public class SingleplayerGameMode
    {
        public string name;
        public GameObject button;
        public GameObject check;
        public GameObject padlock;
    }
}
