/*
 * Runs the in-match multiplayer HUD and tab menu. One index passed to SetScreen decides which
 * panels are visible: menu, scoreboards, settings, team and character pickers, weapon chooser and
 * win screen. The same index decides whether the cursor is locked or the room paused, and the
 * layout for each index depends on the room's "GameMode" custom property. Each frame, Update reads
 * Tab and switches between the scoreboard (1) and gameplay (-1), unless a buy menu, a wave
 * spectator or the wave game-over panel takes precedence. Player join, kill, death and leave calls
 * edit the scoreboard row held in each PlayerData, and the upgradePoints setter refreshes its
 * label and shows a gain popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class IngameInterface : MonoBehaviour
{
	public GameObject TDMCharacterSelect;
	public Text bestTeamTDMText;
	public Text TDMBestTeamKills;
	public GameObject bestTeamTDMContainer;
	public Text dmScoreboardTitle;
	public Text expForKillText;
    public Text upgradePointsText;
    /// <summary>
    /// Read once by the next increase of upgradePoints, which adds a red headshot tag to the popup
    /// and then clears it. It must be set before the points are raised, or it applies to a later
    /// gain instead.
    /// </summary>
    public bool headshot = false;

	public InGameWinScreen WinScreen;				//In gameplay Win 
    public GameObject Menu;					//Just menu itself
    public GameObject Scores;				//Scores
    public GameObject ScoresDM;				//DM-Scores
    public GameObject Settings;				//Settings
    public GameObject TeamAbuton;			//TeamChooser A
    public GameObject TeamBbuton;			//TeamChooser B
    public GameObject Character;			//Character Description
    public GameObject InitalCharacterChooserZombies;			//inital character chooser
    public GameObject InitalCharacterChooserZombiesTeamHumans;			//inital character chooser
    public GameObject InitalCharacterChooserZombiesTeamZombies;			//inital character chooser
    public GameObject InitalCharacterChooserWeapons;			//inital character chooser
    public GameObject MyWeapons;			//Weapon Chooser for in-game
    public GameObject TimeAndScoresTDM;     //Time and scores
    public GameObject TimeAndScoresDM;      //Time and scores
	public ScoreBoard ScoreBoard;			//Score board component
	public ScoreboardDM DMBoard;			//DM-Score board component
    public Text Time;						//Time text
    public Text TeamAScore;					//Score (TDM)
    public Text TeamBScore;					//Score (TDM)
    public Text TimeDM;						//Time text (DM)
    public Text BestPlayerScore;			//Best player score (DM)
    public Text BestPlayerKills;			//Best player kills (DM)

    public Text QualityLevel;			//QualityLevel Settings
    public Slider Sensitivity;			//Sensitivity Settings
    public Text WinText;				//Win Text (Win/Lose)

    public AudioClip WinSound;			//win sound on win screen
    public AudioClip LoseSound;			//lose sound on lose screen
    public AudioClip DrawSound;			//draw sound
    public AudioClip firstZombieSound; //play sound when the first zombie joined in zombies/survival mode

	public Image VehicleCrosshair;			//Crosshair image for vehicles
	public Image ReloadingSprite;			//Reloading sprite for vehicles

	public Image VehicleScope;				//Scope sprite for snipers in vehicles

    /// <summary>
    /// The attribute applies to curScreen. curScreen holds the last index given to SetScreen and
    /// starts at -1, which is the plain gameplay HUD. Update compares it with 1 to decide whether
    /// Tab opens or closes the scoreboard.
    /// </summary>
    [HideInInspector]

    public int curScreen = -1;				//Index in Tabpanel

    public GameObject waveModeUiParent;
    /// <summary>
    /// Each object here is deactivated every time screen 1 opens in a WaveZombies room. This class
    /// never turns them back on.
    /// </summary>
    public List<GameObject> objectsToDisableFromTabMenuWaveZombies = new List<GameObject>();

    /// <summary>
    /// Assigned in Awake only when the mode is not single-player. In "Sp" modes it keeps whatever
    /// it held before, which is null on first load.
    /// </summary>
    public static IngameInterface instance;

    #region zombiesUpgradePoints

    /// <summary>
    /// Starting balance. Writing the field directly skips the label and popup updates, so other
    /// code should go through upgradePoints.
    /// </summary>
    public int _upgradePoints = 1000;
    public int upgradePoints{
        get{
            return _upgradePoints;
        }
        // Only an increase shows the popup. For example, going from 1000 to 1150 sets the popup to
        // "+$150" and the label to "Upgrade points: 1150", while dropping to 900 only rewrites the
        // label. The gain is taken from the old field value, which is why the field is overwritten
        // last. The coroutine is given 2f and HideExpForKillPopup to take the popup down again.
        set{
            if(value > _upgradePoints){//now we have more than the previous value, set new exp text text
                if(headshot){

                    expForKillText.text = "+$" + (value - _upgradePoints).ToString() + "<color=red>" + " HEADSHOT !!!" + "</color>";
                    headshot = false;
                }
                else expForKillText.text = "+$" + (value - _upgradePoints).ToString();
                
                expForKillText.gameObject.SetActive(true);
                StartCoroutine(SinglePlayerGameManager.WaitForSecondsRealtime(2f,HideExpForKillPopup));
            }

            upgradePointsText.text = "Upgrade points: " + value.ToString();
            _upgradePoints = value;
        }
    }
    /// <summary>
    /// Only deactivates the popup. Its text stays until the next gain overwrites it.
    /// </summary>
    void HideExpForKillPopup(){
        expForKillText.gameObject.SetActive(false);
    }

    #endregion

    void Awake()
    {
        // Any mode string containing "Sp" disables this component before instance is set. Unity
        // then never calls Start or Update on it.
        if (ConnectMenu.instance.gameMode.Contains("Sp"))
        {
            enabled = false;
            return;
        }


        instance = this;

        if (instance != null)
        {
            Debug.Log("Initialized");
        }
        
        // The label is only visible in WaveZombies rooms. The setter still runs in other modes and
        // updates the hidden text.
        if(PhotonNetwork.room.customProperties["GameMode"].ToString()  != "WaveZombies"){
            upgradePointsText.gameObject.SetActive(false);
        }

        // Set from the field because no assignment to upgradePoints has happened yet, so the
        // setter has not written the label.
        upgradePointsText.text = "Upgrade points: " + _upgradePoints.ToString();

        if((string)PhotonNetwork.room.customProperties["GameMode"] == "TDM"){
            // Passing true also collects CharacterSelect components on inactive objects. Unity
            // does not run Awake on those until they are activated, so their Awake is called here
            // by hand.
            var comps = TDMCharacterSelect.GetComponentsInChildren<CharacterSelect>(true);
            foreach (var item in comps)
            {
                item.Awake();
            }
        }

    }

    public void ShowCrosshair(Sprite crosshairSprite)
    {
        // The sprite is assigned before enabling so the image never shows the previous vehicle's
        // crosshair. HideCrosshair only disables it and keeps the sprite.
        VehicleCrosshair.sprite = crosshairSprite;
        VehicleCrosshair.enabled = true;
    }

    public void HideCrosshair()
    {
        VehicleCrosshair.enabled = false;
    }

    void Start()
    {
        FeedScoreboard();

        // In modes other than Zombies, DM and WaveZombies (for example TDM), the match opens on
        // the scoreboard. In those three modes, curScreen stays at -1 and no panel is set here.
        // This check reads RoomMultiplayerMenu's gameMode, not the room property.
        if (RoomMultiplayerMenu.instance.gameMode != "Zombies" && RoomMultiplayerMenu.instance.gameMode != "DM" && RoomMultiplayerMenu.instance.gameMode != "WaveZombies")
        {
            SetScreen(1);
        }
    }

    void Update()
    {
        // While any scoreboard or initial chooser is open, the weapons grid is hidden every frame.
        // Otherwise, WaveZombies shows it only once a player object exists, and other modes leave
        // it as it is.
        if (Scores.activeInHierarchy || ScoresDM.activeInHierarchy || InitalCharacterChooserZombiesTeamHumans.activeInHierarchy || InitalCharacterChooserZombiesTeamZombies.activeInHierarchy || InitalCharacterChooserWeapons.activeInHierarchy)  
        {
            RoomMultiplayerMenu.instance.weaponsAvailableGrid.SetActive(false);

            
        }
        else if(PhotonNetwork.room.customProperties["GameMode"].ToString()  == "WaveZombies"){
            RoomMultiplayerMenu.instance.weaponsAvailableGrid.SetActive(RoomMultiplayerMenu.instance.Player != null);//only if we have a instantiated player
        }

        // Tab only drives the screens when both buy menus are closed. When either is open, the
        // branch at the end uses Tab to close the buy menus instead.
        if (!RoomMultiplayerMenu.instance.buyMenu.activeInHierarchy && !RoomMultiplayerMenu.instance.buyGunMenu.activeInHierarchy)
        {
            if (CFInput.GetKeyDown(KeyCode.Tab))
            {
                // In WaveZombies, Tab is ignored while the game-over panel is up or while either
                // spectator manager is enabled.
                if (PhotonNetwork.room.customProperties["GameMode"].ToString()  == "WaveZombies" && RoomMultiplayerMenu.instance.gameOverUiWave.gameObject.activeInHierarchy){
                    return;
                }

                if (PhotonNetwork.room.customProperties["GameMode"].ToString() == "WaveZombies") {
                    if(WaveHumanSpectatorManager.instance.enabled || WaveZombieSpectatorManager.instance.enabled){
                        return;
                    }
                }

                // The checks run in order. With an initial chooser open, Tab only hides the grid
                // and keeps the screen. With the weapon chooser open, Tab returns to gameplay.
                // Otherwise it toggles the scoreboard.
                if (InitalCharacterChooserZombiesTeamHumans.activeInHierarchy || InitalCharacterChooserZombiesTeamZombies.activeInHierarchy || InitalCharacterChooserWeapons.activeInHierarchy)
                {
                    RoomMultiplayerMenu.instance.weaponsAvailableGrid.SetActive(false);
                }

                else if (MyWeapons.activeInHierarchy)
                {
                    RoomMultiplayerMenu.instance.isPaused = false;
                    GameResources.instance.CursorLocked = true;
                    RoomMultiplayerMenu.instance.weaponsAvailableGrid.SetActive(true);
                    SetScreen(-1);
                }    
                else if (curScreen != 1)
                {
                    FeedScoreboard();
                    RoomMultiplayerMenu.instance.isPaused = true;
                    RoomMultiplayerMenu.instance.weaponsAvailableGrid.SetActive(false);
                    SetScreen(1);
                }
                else if (curScreen == 1 && !WinScreen.gameObject.activeInHierarchy)
                {
                    RoomMultiplayerMenu.instance.isPaused = false;
                    GameResources.instance.CursorLocked = true;
                    RoomMultiplayerMenu.instance.weaponsAvailableGrid.SetActive(true);
                    SetScreen(-1);
                }
            }
        }
        else if (CFInput.GetKeyDown(KeyCode.Tab)) 
        {
            DalvoMex.Utilities.Unity.Singleton.Singleton<MultiplayerBuyGunMenu>.Instance.HideMenu();
            DalvoMex.Utilities.Unity.Singleton.Singleton<MultiplayerBuyAmmoAndHp>.Instance.HideMenu();
        }
    }

    public void PlayerJoinedTeam(PlayerData pd)
    {
        // The player's old row is destroyed first, so a player switching teams does not keep a row
        // on the previous board. The new row goes on the team board for TDM and Zombies and on the
        // DM list for DM and WaveZombies. Other modes get no row.
        if (pd.scorePlayerSlot)
        {
            Destroy(pd.scorePlayerSlot.gameObject);
        }


        if (RoomMultiplayerMenu.instance.gameMode == "TDM" || RoomMultiplayerMenu.instance.gameMode == "Zombies")
        {
            this.ScoreBoard.AddPlayerSlot(pd);
        }
        else if (RoomMultiplayerMenu.instance.gameMode == "DM" || RoomMultiplayerMenu.instance.gameMode == "WaveZombies")
        {
            DMBoard.AddPlayerSlot(pd);
        }

        // Refreshed on every join so the team labels follow moves between teams.
        UpdatePlayerCount();
    }

    public void PlayerKilled(PlayerData pd)
    {
        // Copies pd.kills as it already stands. pd is expected to have a scoreboard row from
        // PlayerJoinedTeam.
        pd.scorePlayerSlot.Kills.text = pd.kills.ToString();
    }

    public void PlayerDied(PlayerData pd)
    {
        pd.scorePlayerSlot.Deaths.text = pd.deaths.ToString();
    }

    public void PlayerLeft(PlayerData pd)
    {
        // The playerData entry keyed by pd.name is only removed when the player has a scoreboard
        // row. Any exception inside is swallowed, so a failed removal leaves no log.
        try
        {
            if (pd.scorePlayerSlot)
            {
                Debug.Log("Player data scoreboard slot found!");

                Destroy(pd.scorePlayerSlot.gameObject);
                RoomMultiplayerMenu.instance.playerData.Remove(pd.name);

                Debug.Log("Player data removed");
            }
        }
        catch
        {
            ;
        }
    }

    public void FeedScoreboard()
    {

    }

    public void UpdateScores()
    {
        // Clears every row from the active mode's board without rebuilding it. Unity delays
        // Destroy to the end of the frame, so removing children while looping over the Transform
        // does not disturb the loop.
        if (RoomMultiplayerMenu.instance.gameMode == "TDM" || RoomMultiplayerMenu.instance.gameMode == "Zombies")
        {
            foreach (Transform child in ScoreBoard.TeamAContent)
            {
                Destroy(child.gameObject);
            }
            foreach (Transform child in ScoreBoard.TeamBContent)
            {
                Destroy(child.gameObject);
            }
        }
        else if (RoomMultiplayerMenu.instance.gameMode == "DM" || RoomMultiplayerMenu.instance.gameMode == "WaveZombies")
        {
            foreach (Transform child in DMBoard.ScrollContent)
            {
                Destroy(child.gameObject);
            }
        }
    }

    public void UpdatePlayerCount()
    {
        // Writes "name: count", for example "SWAT: 3" when team one is named SWAT and has 3
        // players. This runs in every mode, DM included.
        ScoreBoard.TeamAName.text = RoomMultiplayerMenu.instance.team_1.teamName + ": " + RoomMultiplayerMenu.instance.team1Count;
        ScoreBoard.TeamBName.text = RoomMultiplayerMenu.instance.team_2.teamName + ": " + RoomMultiplayerMenu.instance.team2Count;
    }

    /// <summary>
    /// Stores the index and then sets panel visibility. -1 is the gameplay HUD, 0 the menu and 1
    /// the scoreboard (or the win screen once the round ended). 2 and 5 show settings, 3 hides menu
    /// and HUD, 4 shows the result and 6 or 7 show the team A or B button with Character. 8 is the
    /// team A button plus a TeamButton screen, 9 the weapon chooser and 10 the menu with the
    /// scoreboard. Any other value only changes curScreen.
    /// </summary>
    public void SetScreen(int i)
    {
        curScreen = i;

        switch (i)
        {
            case -1:
                {
                    // Shows the HUD strip for the mode (the TDM strip for TDM and Zombies, the DM
                    // strip for DM and WaveZombies), then unpauses and locks the cursor. In any
                    // other mode, the scoreboards and strips keep their state.
                    Menu.SetActive(false);
                    Settings.SetActive(false);
                    TeamAbuton.SetActive(false);
                    TeamBbuton.SetActive(false);
                    Character.SetActive(false);
                    MyWeapons.SetActive(false);

                    if ((string)PhotonNetwork.room.customProperties["GameMode"] == "TDM" || (string)PhotonNetwork.room.customProperties["GameMode"] == "Zombies")
                    {
                        Scores.SetActive(false);
                        ScoresDM.SetActive(false);
                        TimeAndScoresTDM.SetActive(true);
                        TimeAndScoresDM.SetActive(false);
                    }
                    else if ((string)PhotonNetwork.room.customProperties["GameMode"] == "DM" || (string)PhotonNetwork.room.customProperties["GameMode"] == "WaveZombies")
                    {
                        Scores.SetActive(false);
                        ScoresDM.SetActive(false);
                        TimeAndScoresTDM.SetActive(false);
                        TimeAndScoresDM.SetActive(true);
                    }

                    WinScreen.Hide();
                    RoomMultiplayerMenu.instance.isPaused = false;
                    GameResources.instance.CursorLocked = true;
                    break;
                }
            case 0:
                {
                    // Pauses with the cursor unlocked. TDM and Zombies keep their HUD strip under
                    // the menu, while DM and WaveZombies hide both strips.
                    GameResources.instance.CursorLocked = false;
                    Menu.SetActive(true);
                    Scores.SetActive(false);
                    Settings.SetActive(false);
                    TeamAbuton.SetActive(false);
                    TeamBbuton.SetActive(false);
                    Character.SetActive(false);
                    MyWeapons.SetActive(false);

                    if ((string)PhotonNetwork.room.customProperties["GameMode"] == "TDM" || (string)PhotonNetwork.room.customProperties["GameMode"] == "Zombies")
                    {
                        Scores.SetActive(false);
                        ScoresDM.SetActive(false);
                        TimeAndScoresTDM.SetActive(true);
                        TimeAndScoresDM.SetActive(false);
                    }
                    else if ((string)PhotonNetwork.room.customProperties["GameMode"] == "DM" || (string)PhotonNetwork.room.customProperties["GameMode"] == "WaveZombies")
                    {
                        Scores.SetActive(false);
                        ScoresDM.SetActive(false);
                        TimeAndScoresTDM.SetActive(false);
                        TimeAndScoresDM.SetActive(false);
                    }

                    WinScreen.Hide();
                    RoomMultiplayerMenu.instance.isPaused = true;
                    break;
                }
            case 1:
                {
                    // After the round has ended, opening the scoreboard shows the win screen
                    // instead, with menu and scoreboards left as they were.
                    if (RoomMultiplayerMenu.instance.roundEnded)
                    {
                        GameResources.instance.CursorLocked = false;
                        WinScreen.Show();
                        TeamAbuton.SetActive(false);
                        TeamBbuton.SetActive(false);
                        Character.SetActive(false);
                        MyWeapons.SetActive(false);
                    }
                    else
                    {
                        Menu.SetActive(true);
                        Scores.SetActive(true);
                        Settings.SetActive(false);
                        TeamAbuton.SetActive(false);
                        TeamBbuton.SetActive(false);
                        Character.SetActive(false);
                        MyWeapons.SetActive(false);

                        GameResources.instance.CursorLocked = false;


                        if ((string)PhotonNetwork.room.customProperties["GameMode"] == "TDM" || (string)PhotonNetwork.room.customProperties["GameMode"] == "Zombies")
                        {
                            Scores.SetActive(true);
                            ScoresDM.SetActive(false);
                            TimeAndScoresTDM.SetActive(true);
                            TimeAndScoresDM.SetActive(false);

                            if ((string)PhotonNetwork.room.customProperties["GameMode"] == "Zombies")
                            {
                                // FindObjectsOfType only returns active objects, so every team
                                // picker visible at that moment is turned off in Zombies rooms.
                                foreach (TeamPicker p in FindObjectsOfType<TeamPicker>())
                                {
                                    p.gameObject.SetActive(false);
                                }
                            }
                        }
                        else if ((string)PhotonNetwork.room.customProperties["GameMode"] == "DM" || (string)PhotonNetwork.room.customProperties["GameMode"] == "WaveZombies")
                        {
                            Scores.SetActive(false);
                            ScoresDM.SetActive(true);
                            TimeAndScoresTDM.SetActive(false);
                            TimeAndScoresDM.SetActive(true);
                            
                            if((string)PhotonNetwork.room.customProperties["GameMode"] == "WaveZombies"){
                                foreach(GameObject go in objectsToDisableFromTabMenuWaveZombies){
                                    go.SetActive(false);
                                }
                            }
                        }

                        WinScreen.Hide();
                    }
                    break;
                }
            case 2:
                {
                    // Settings screen. Only the other mode's HUD strip is switched off, so the
                    // current mode's strip keeps whatever state it had.
                    Menu.SetActive(false);
                    Scores.SetActive(false);
                    Settings.SetActive(true);
                    TeamAbuton.SetActive(false);
                    TeamBbuton.SetActive(false);
                    Character.SetActive(false);
                    MyWeapons.SetActive(false);

                    GameResources.instance.CursorLocked = false;

                    if ((string)PhotonNetwork.room.customProperties["GameMode"] == "TDM" || (string)PhotonNetwork.room.customProperties["GameMode"] == "Zombies")
                    {
                        Scores.SetActive(false);
                        ScoresDM.SetActive(false);
                        TimeAndScoresDM.SetActive(false);
                    }
                    else if ((string)PhotonNetwork.room.customProperties["GameMode"] == "DM" || (string)PhotonNetwork.room.customProperties["GameMode"] == "WaveZombies")
                    {
                        Scores.SetActive(false);
                        ScoresDM.SetActive(false);
                        TimeAndScoresTDM.SetActive(false);
                    }

                    WinScreen.Hide();
                    break;
                }
            case 3:
                {
                    // Hides menu, scoreboards and both HUD strips. Team buttons, Character, weapon
                    // chooser, cursor and pause all keep their previous state.
                    Menu.SetActive(false);
                    Scores.SetActive(false);
                    Settings.SetActive(false);

                    if ((string)PhotonNetwork.room.customProperties["GameMode"] == "TDM" || (string)PhotonNetwork.room.customProperties["GameMode"] == "Zombies")
                    {
                        Scores.SetActive(false);
                        ScoresDM.SetActive(false);
                        TimeAndScoresTDM.SetActive(false);
                        TimeAndScoresDM.SetActive(false);
                    }
                    else if ((string)PhotonNetwork.room.customProperties["GameMode"] == "DM" || (string)PhotonNetwork.room.customProperties["GameMode"] == "WaveZombies")
                    {
                        Scores.SetActive(false);
                        ScoresDM.SetActive(false);
                        TimeAndScoresTDM.SetActive(false);
                        TimeAndScoresDM.SetActive(false);
                    }

                    WinScreen.Hide();
                    break;
                }
            // End-of-round result. The cursor is unlocked; pause is not reset here. This case has no
            // WaveZombies branch, so that mode only gets the bare win screen.
            case 4:
                {
                    GameResources.instance.CursorLocked = false;
                    Menu.SetActive(false);
                    Scores.SetActive(false);
                    Settings.SetActive(false);
                    TeamAbuton.SetActive(false);
                    TeamBbuton.SetActive(false);
                    Character.SetActive(false);
                    MyWeapons.SetActive(false);

                    WinScreen.Show();

                    if ((string)PhotonNetwork.room.customProperties["GameMode"] == "TDM" || (string)PhotonNetwork.room.customProperties["GameMode"] == "Zombies")
                    {
                        Scores.SetActive(false);
                        ScoresDM.SetActive(false);
                        TimeAndScoresTDM.SetActive(false);
                        TimeAndScoresDM.SetActive(false);

                        if ((string)PhotonNetwork.room.customProperties["GameMode"] == "TDM")
                        {
                            // For example, if team1Score is 5 and team2Score is 3, team one won. A
                            // player whose TeamName property equals team_1's name gets the victory
                            // setup and "Won!", and everyone else gets "Lost!".
                            if (RoomMultiplayerMenu.instance.team1Score > RoomMultiplayerMenu.instance.team2Score)
                            {
                                if (PhotonNetwork.player.customProperties["TeamName"].ToString() == RoomMultiplayerMenu.instance.team_1.teamName)
                                {
                                    WinScreen.ConfigureTeamOneVictoryAndCurrentPlayerOnTeamOne();
                                    WinText.text = "Map " + SceneManager.GetActiveScene().name + " Won!";
                                }
                                else
                                {
                                    WinScreen.ConfigureTeamOneVictoryAndCurrentPlayerOnTeamTwo();
                                    WinText.text = "Map " + SceneManager.GetActiveScene().name + " Lost!";
                                }
                            }
                            else if (RoomMultiplayerMenu.instance.team2Score > RoomMultiplayerMenu.instance.team1Score)
                            {
                                if (PhotonNetwork.player.customProperties["TeamName"].ToString() == RoomMultiplayerMenu.instance.team_2.teamName)
                                {
                                    WinScreen.ConfigureTeamTwoVictoryAndCurrentPlayerOnTeamTwo();
                                    WinText.text = "Map " + SceneManager.GetActiveScene().name + " Won!";
                                }
                                else
                                {
                                    WinScreen.ConfigureTeamTwoVictoryAndCurrentPlayerOnTeamOne();
                                    WinText.text = "Map " + SceneManager.GetActiveScene().name + " Lost!";
                                }
                            }
                            else
                            {
                                // On a tie both teams read "Draw!". Only the win screen setup
                                // differs by team.
                                if (PhotonNetwork.player.customProperties["TeamName"].ToString() == RoomMultiplayerMenu.instance.team_1.teamName)
                                {
                                    WinScreen.ConfigureDrawAndCurrentPlayerOnTeamOne();
                                }
                                else
                                {
                                    WinScreen.ConfigureDrawAndCurrentPlayerOnTeamTwo();
                                }
                                WinText.text = "Map " + SceneManager.GetActiveScene().name + " Draw!";
                            }
                        }
                        else if ((string)PhotonNetwork.room.customProperties["GameMode"] == "Zombies")
                        {
                            // In Zombies rooms team one is the humans and team two the zombies, so
                            // "humans" counts team one's players: team one wins if anyone of it is
                            // left. Only that count decides the result; team two's is never used.
                            int zombies = 0;
                            int humans = 0;
                            // Every player in the room, the local one included, is counted by the
                            // TeamName custom property. Players with neither team name are counted
                            // nowhere.
                            foreach (PhotonPlayer p in PhotonNetwork.playerList)
                            {
                                if ((string)p.customProperties["TeamName"] == RoomMultiplayerMenu.instance.team_1.teamName)
                                {
                                    humans++;
                                }
                                else if ((string)p.customProperties["TeamName"] == RoomMultiplayerMenu.instance.team_2.teamName)
                                {
                                    zombies++;
                                }
                            }

                            // For example, 2 humans left gives team one the win, while 0 humans
                            // gives team two the win, even if the zombie count is also 0.
                            if (humans != 0)
                            {
                                if (PhotonNetwork.player.customProperties["TeamName"].ToString() == RoomMultiplayerMenu.instance.team_1.teamName)
                                {
                                    WinScreen.ConfigureTeamOneVictoryAndCurrentPlayerOnTeamOne();
                                    WinText.text = "Map " + SceneManager.GetActiveScene().name + " Won!";
                                }
                                else
                                {
                                    WinScreen.ConfigureTeamOneVictoryAndCurrentPlayerOnTeamTwo();
                                    WinText.text = "Map " + SceneManager.GetActiveScene().name + " Lost!";
                                }
                            }
                            else
                            {
                                if (PhotonNetwork.player.customProperties["TeamName"].ToString() == RoomMultiplayerMenu.instance.team_2.teamName)
                                {
                                    WinScreen.ConfigureTeamTwoVictoryAndCurrentPlayerOnTeamTwo();
                                    WinText.text = "Map " + SceneManager.GetActiveScene().name + " Won!";
                                }
                                else
                                {
                                    WinScreen.ConfigureTeamTwoVictoryAndCurrentPlayerOnTeamOne();
                                    WinText.text = "Map " + SceneManager.GetActiveScene().name + " Lost!";
                                }
                            }
                        }
                    }
                    else if ((string)PhotonNetwork.room.customProperties["GameMode"] == "DM")
                    {
                        Scores.SetActive(false);
                        ScoresDM.SetActive(false);
                        TimeAndScoresTDM.SetActive(false);
                        TimeAndScoresDM.SetActive(false);

                        // Free-for-all result. The text names RoomMultiplayerMenu's leadingPlayer
                        // as the winner.
                        WinScreen.ConfigureFFAWinScreen();
                        WinText.text = "Map " + SceneManager.GetActiveScene().name + " Was Won By " + RoomMultiplayerMenu.instance.leadingPlayer;
                    }

                    break;
                }
            case 5:
                {
                    // Settings like screen 2, except that both HUD strips are hidden in every
                    // mode.
                    Menu.SetActive(false);
                    Scores.SetActive(false);
                    Settings.SetActive(true);
                    TeamAbuton.SetActive(false);
                    TeamBbuton.SetActive(false);
                    Character.SetActive(false);
                    MyWeapons.SetActive(false);

                    GameResources.instance.CursorLocked = false;

                    if ((string)PhotonNetwork.room.customProperties["GameMode"] == "TDM" || (string)PhotonNetwork.room.customProperties["GameMode"] == "Zombies")
                    {
                        Scores.SetActive(false);
                        ScoresDM.SetActive(false);
                        TimeAndScoresTDM.SetActive(false);
                        TimeAndScoresDM.SetActive(false);
                    }
                    else if ((string)PhotonNetwork.room.customProperties["GameMode"] == "DM" || (string)PhotonNetwork.room.customProperties["GameMode"] == "WaveZombies")
                    {
                        Scores.SetActive(false);
                        ScoresDM.SetActive(false);
                        TimeAndScoresTDM.SetActive(false);
                        TimeAndScoresDM.SetActive(false);
                    }

                    WinScreen.Hide();
                    break;
                }
            case 6:
                {
                    // Team A button with Character. Case 7 mirrors this for team B. Both unlock
                    // the cursor and hide the HUD strips.
                    Menu.SetActive(false);
                    Scores.SetActive(false);
                    Settings.SetActive(false);
                    TeamAbuton.SetActive(true);
                    TeamBbuton.SetActive(false);
                    Character.SetActive(true);
                    MyWeapons.SetActive(false);

                    GameResources.instance.CursorLocked = false;

                    if ((string)PhotonNetwork.room.customProperties["GameMode"] == "TDM" || (string)PhotonNetwork.room.customProperties["GameMode"] == "Zombies")
                    {
                        Scores.SetActive(false);
                        ScoresDM.SetActive(false);
                        TimeAndScoresTDM.SetActive(false);
                        TimeAndScoresDM.SetActive(false);
                    }
                    else if ((string)PhotonNetwork.room.customProperties["GameMode"] == "DM" || (string)PhotonNetwork.room.customProperties["GameMode"] == "WaveZombies")
                    {
                        Scores.SetActive(false);
                        ScoresDM.SetActive(false);
                        TimeAndScoresTDM.SetActive(false);
                        TimeAndScoresDM.SetActive(false);
                    }

                    WinScreen.Hide();
                    break;
                }
            case 7:
                {
                    Menu.SetActive(false);
                    Scores.SetActive(false);
                    Settings.SetActive(false);
                    TeamAbuton.SetActive(false);
                    TeamBbuton.SetActive(true);
                    Character.SetActive(true);
                    MyWeapons.SetActive(false);

                    GameResources.instance.CursorLocked = false;

                    if ((string)PhotonNetwork.room.customProperties["GameMode"] == "TDM" || (string)PhotonNetwork.room.customProperties["GameMode"] == "Zombies")
                    {
                        Scores.SetActive(false);
                        ScoresDM.SetActive(false);
                        TimeAndScoresTDM.SetActive(false);
                        TimeAndScoresDM.SetActive(false);
                    }
                    else if ((string)PhotonNetwork.room.customProperties["GameMode"] == "DM" || (string)PhotonNetwork.room.customProperties["GameMode"] == "WaveZombies")
                    {
                        Scores.SetActive(false);
                        ScoresDM.SetActive(false);
                        TimeAndScoresTDM.SetActive(false);
                        TimeAndScoresDM.SetActive(false);
                    }

                    WinScreen.Hide();
                    break;
                }
            case 8:
                {
                    // After the round ended, only the team A button and Character are shown on top
                    // of the win screen, and cursor and menus are left alone.
                    if (RoomMultiplayerMenu.instance.roundEnded)
                    {
                        TeamAbuton.SetActive(true);
                        TeamBbuton.SetActive(false);
                        Character.SetActive(true);
                        MyWeapons.SetActive(false);
                    }
                    else
                    {
                        Menu.SetActive(false);
                        Scores.SetActive(false);
                        Settings.SetActive(false);
                        TeamAbuton.SetActive(true);
                        TeamBbuton.SetActive(false);
                        Character.SetActive(true);
                        MyWeapons.SetActive(false);

                        GameResources.instance.CursorLocked = false;

                        if ((string)PhotonNetwork.room.customProperties["GameMode"] == "TDM" || (string)PhotonNetwork.room.customProperties["GameMode"] == "Zombies")
                        {
                            Scores.SetActive(false);
                            ScoresDM.SetActive(false);
                            TimeAndScoresDM.SetActive(false);
                        }
                        else if ((string)PhotonNetwork.room.customProperties["GameMode"] == "DM" || (string)PhotonNetwork.room.customProperties["GameMode"] == "WaveZombies")
                        {
                            Scores.SetActive(false);
                            ScoresDM.SetActive(false);
                            TimeAndScoresTDM.SetActive(false);
                        }

                        // Outside DM, the local player's TeamName chooses the number passed to
                        // TeamButton: SWAT 1, Mercenary 2, Zombies 3, Humans 4. Any other name
                        // calls nothing.
                        if ((string)PhotonNetwork.room.customProperties["GameMode"] != "DM")
                        {
                            if ((string)PhotonNetwork.player.customProperties["TeamName"] == "SWAT")
                            {
                                TeamButton.instance.SetScreen(1);
                            }
                            else if ((string)PhotonNetwork.player.customProperties["TeamName"] == "Mercenary")
                            {
                                TeamButton.instance.SetScreen(2);
                            }
                            else if ((string)PhotonNetwork.player.customProperties["TeamName"] == "Humans")
                            {
                                TeamButton.instance.SetScreen(4);
                            }
                            else if ((string)PhotonNetwork.player.customProperties["TeamName"] == "Zombies")
                            {
                                TeamButton.instance.SetScreen(3);
                            }
                        }

                        WinScreen.Hide();
                    }
                    break;
                }
            case 9:
                {
                    // Weapon chooser screen. While it is open, Tab in Update closes it back to -1.
                    Menu.SetActive(false);
                    Scores.SetActive(false);
                    Settings.SetActive(false);
                    TeamAbuton.SetActive(false);
                    TeamBbuton.SetActive(false);
                    Character.SetActive(false);
                    MyWeapons.SetActive(true);

                    GameResources.instance.CursorLocked = false;

                    if ((string)PhotonNetwork.room.customProperties["GameMode"] == "TDM" || (string)PhotonNetwork.room.customProperties["GameMode"] == "Zombies")
                    {
                        Scores.SetActive(false);
                        ScoresDM.SetActive(false);
                        TimeAndScoresTDM.SetActive(false);
                        TimeAndScoresDM.SetActive(false);
                    }
                    else if ((string)PhotonNetwork.room.customProperties["GameMode"] == "DM" || (string)PhotonNetwork.room.customProperties["GameMode"] == "WaveZombies")
                    {
                        Scores.SetActive(false);
                        ScoresDM.SetActive(false);
                        TimeAndScoresTDM.SetActive(false);
                        TimeAndScoresDM.SetActive(false);
                    }

                    WinScreen.Hide();
                    break;
                }
            case 10:
                {
                    // Menu with the mode's scoreboard and no HUD strip. Unlike 0 and 1, this
                    // screen clears pause, and it leaves the team buttons and Character as they
                    // were.
                    Menu.SetActive(true);
                    Settings.SetActive(false);
                    MyWeapons.SetActive(false);
                    GameResources.instance.CursorLocked = false;

                    if ((string)PhotonNetwork.room.customProperties["GameMode"] == "TDM" || (string)PhotonNetwork.room.customProperties["GameMode"] == "Zombies")
                    {
                        Scores.SetActive(true);
                        ScoresDM.SetActive(false);
                        TimeAndScoresTDM.SetActive(false);
                        TimeAndScoresDM.SetActive(false);
                    }
                    else if ((string)PhotonNetwork.room.customProperties["GameMode"] == "DM" || (string)PhotonNetwork.room.customProperties["GameMode"] == "WaveZombies")
                    {
                        Scores.SetActive(false);
                        ScoresDM.SetActive(true);
                        TimeAndScoresTDM.SetActive(false);
                        TimeAndScoresDM.SetActive(false);
                    }

                    WinScreen.Hide();
                    RoomMultiplayerMenu.instance.isPaused = false;
                    break;
                }
        }
    }
}
