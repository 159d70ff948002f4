/*
 * Drives the lobby menu. SetScreen switches panels by an integer index and fills some of them on
 * the way. Lists are rebuilt from shared state: the match list from ConnectMenu.instance.allRooms,
 * the ranking list from whatever Account array is passed to FeedRanking, and the character panel
 * from Authentication.instance.MyAccount in Feed. The map choice lives in
 * ConnectMenu.instance.selectedMap; NextMap and PreviousMap step it and UpdateMapPreview shows it.
 * Each frame LateUpdate unlocks the cursor and refreshes the online counters.
 */
using UnityEngine;
using UnityEngine.UI;

public class LobbyInterface : MonoBehaviour {
    public GameObject maxAiPerPlayerOptions;
    public GameObject humanAiPerPlayerOption;
    public GameObject waveMaxPlayers;

    /// <summary>
    /// Static access point set in Awake; if several LobbyInterface objects wake, the last one wins.
    /// </summary>
    public static LobbyInterface instance;
    public GameObject Loadout;
    public GameObject Character;
    public GameObject TeamAbuton;
    public GameObject TeamBbuton;
	public GameObject TeamZombiesButton;
    public GameObject Create;
    public GameObject Find;
    public GameObject Login;
    public GameObject Players;
    public GameObject Settings;
    public GameObject ChangeRegion;
    public GameObject HowToPlay;
    public GameObject LoginPrompt;
    public GameObject Credits;

    // Character:

    public InputField PlayerName;
    public Slider ExperienceBar;
    public Text Level;
    public Text Rank;

    // Find: 
    public Text PlayersPlaying;
    public Text playersOnline;
    public Text openRooms;
    public Text LobbyInfo;

    public GameObject MatchSlot;
    public Transform FindMatchScrollRectContent;

    // Players:
    public GameObject RankingSlot;
    /// <summary>
    /// SetScreen(2) repoints this to the content of the chosen leaderboard, so FeedRanking fills
    /// whichever board is currently shown.
    /// </summary>
    public Transform RankingScrollRectContent;
    /// <summary>
    /// Only "KDR" and "WLR" are acted on, both here in SetScreen(2) and in RankingPlayerSpot.Feed.
    /// Any other value leaves the leaderboard panels and row columns untouched.
    /// </summary>
    public string activeLeaderboardId = "KDR";

    // Create:
    public IntegerSettingController RoundTime;
    public GameObject MaxPlayers;
    public InputField MatchName;
    public InputField MatchPassword;
    public Text MapName;
    public Image MapPreview;

    // Settings
    public Text QualityLevel;
    public Slider Sensitivity;

 

    /// <summary>
    /// Index last passed to SetScreen; Update checks it for the find-match screen (1).
    /// </summary>
    private int curScreen;
    /// <summary>
    /// Seconds spent on screen 1; Update resets it to 0 on any other screen.
    /// </summary>
    private float ServerListTimer;
    public Image RankSprite;

    public GameObject winLossLeaderboard;
    public Transform winLossLeaderboardContent;

    public GameObject killDeathLeaderboard;
    public Transform killDeathLeaderboardContent;

    void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start () {
        // Turning these objects on and then off right away lets Unity run Awake and OnEnable on
        // their components now, while they still start hidden.
        Character.SetActive(true);
        TeamAbuton.SetActive(true);
        TeamBbuton.SetActive(true);
		TeamZombiesButton.SetActive(true);
        Character.SetActive(false);
        TeamAbuton.SetActive(false);
        TeamBbuton.SetActive(false);
		TeamZombiesButton.SetActive(false);

        // The prompt appears only for a guest account when the PromptLogin preference is 1, and
        // promptLoginOnce keeps it from reappearing after it has been shown once.
        if(PlayerPrefs.GetInt("PromptLogin") == 1 && Authentication.instance.MyAccount.IsGuest && !ConnectMenu.instance.promptLoginOnce)
        {
            ConnectMenu.instance.promptLoginOnce = true;
            LoginPrompt.SetActive(true);
        }
    }

    /// <summary>
    /// true opens the login screen (11) and logs in with the remembered credentials. false hides
    /// the prompt, sets PromptLogin to 0 so Start no longer offers it, and blanks the remembered
    /// username and password.
    /// </summary>
    public void LoginPromptResponed(bool login)
    {
        if(login)
        {
            SetScreen(11);
            Authentication.instance.Login(PlayerPrefs.GetString("RememberedUsername"), PlayerPrefs.GetString("RememberedPassword"));
            LoginPrompt.SetActive(false);
        }else
        {
            LoginPrompt.SetActive(false);

            PlayerPrefs.SetInt("PromptLogin", 0);
            PlayerPrefs.SetString("RememberedUsername", string.Empty);
            PlayerPrefs.SetString("RememberedPassword", string.Empty);
        }
    }

    public void ChangePlayerName()
    {
        // The typed name goes to the Photon player and is stored under both GuestName and
        // CustomName, so guest and signed-in sessions read the same saved name.
        PhotonNetwork.player.name = PlayerName.text;
        PlayerPrefs.SetString("GuestName", PhotonNetwork.player.name);
        PlayerPrefs.SetString("CustomName", PhotonNetwork.player.name);
    }

    /// <summary>
    /// Fills the character panel from the current account. A saved CustomName is used only for
    /// non-guest accounts; otherwise the username is cut at its first '@'.
    /// </summary>
    public void Feed()
    {
        if(PlayerPrefs.HasKey("CustomName") && !string.IsNullOrEmpty(PlayerPrefs.GetString("CustomName")) && !Authentication.instance.MyAccount.IsGuest)
        {
            PlayerName.text = PlayerPrefs.GetString("CustomName");
        }
        else
        {
            PlayerName.text = Authentication.instance.MyAccount.username.Split("@"[0])[0];
        }

        // The bar's maximum grows with level. With baseExp 100 and level 3 it is 300, and
        // experience fills it from 0.
        ExperienceBar.maxValue = GameResources.instance.baseExp * Authentication.instance.MyAccount.level;
        ExperienceBar.value = Authentication.instance.MyAccount.experience;
        ExperienceBar.transform.Find("Experience").gameObject.GetComponent<Text>().text = "Experience: " + Authentication.instance.MyAccount.experience.ToString();
        Rank.text = "Rank: #" + Authentication.instance.MyAccount.level.ToString();
        this.RankSprite.sprite = GameResources.instance.GetRankSpriteByLevel(Authentication.instance.MyAccount.level);
    }

    /// <summary>
    /// Clears the current rows, then adds one RankingPlayerSpot per account, in array order,
    /// appended at the bottom. An empty array leaves the board empty.
    /// </summary>
    public void FeedRanking(Account[] accounts)
    {
        foreach(Transform child in RankingScrollRectContent)
        {
            // Destroy takes effect at the end of the frame, so the old rows are still children for
            // the rest of this frame.
            Destroy(child.gameObject);
        }

        for(int i=0;i<accounts.Length;i++)
        {
            GameObject slot = Instantiate(this.RankingSlot, Vector3.zero, Quaternion.identity);
            slot.transform.SetParent(RankingScrollRectContent.transform);
            slot.transform.SetAsLastSibling();
            // Feed reads the account, so it has to be assigned first.
            slot.GetComponent<RankingPlayerSpot>().account = accounts[i];
            slot.GetComponent<RankingPlayerSpot>().Feed();
        }
    }

    void LateUpdate()
    {
        // Set every frame so the cursor stays free while the lobby is running.
        GameResources.instance.CursorLocked = false;

        this.PlayersPlaying.text = "<color=yellow>" + PhotonNetwork.countOfPlayersInRooms + "</color> Players Playing";
        this.openRooms.text = "<color=yellow>" + PhotonNetwork.countOfRooms + "</color> Open Rooms";
        this.playersOnline.text = "<color=yellow>" + PhotonNetwork.countOfPlayers + "</color> Online Players";
    }

    void Update()
    {
        if(curScreen == 1)
        {
            ServerListTimer += Time.deltaTime;
        }else
        {
            ServerListTimer = 0;
        }
    }

    /// <summary>
    /// Rebuilds the room list from ConnectMenu.instance.allRooms and labels the connected region.
    /// </summary>
    public void FeedMatchList()
    {
        // Any exception, such as a null ConnectMenu.instance or allRooms, ends the rebuild quietly
        // with whatever rows were already added.
        try
        {
            foreach (Transform child in FindMatchScrollRectContent.transform)
            {
                Destroy(child.gameObject);
            }

            LobbyInfo.text = "> Lobby -> " + ConnectMenu.instance.regionConnected;

            for (int i = 0; i < ConnectMenu.instance.allRooms.Length; i++)
            {
                GameObject matchSpot = Instantiate(MatchSlot, Vector3.zero, Quaternion.identity);
                matchSpot.transform.SetParent(FindMatchScrollRectContent.transform);
                matchSpot.transform.SetAsLastSibling();
                matchSpot.GetComponent<MatchSpot>().Feed(ConnectMenu.instance.allRooms[i]);
            }
        }catch
        {

        }
    }

    /// <summary>
    /// Screens by index: -1 loadout, 0 create, 1 find, 2 players/leaderboard, 3 settings, 4 change
    /// region, 5 how to play, 6 credits, 7 and 8 character with the team A button, 9 character with
    /// team B, 10 character with the zombies button, 11 login. Any other index only updates
    /// curScreen and leaves the panels as they are.
    /// </summary>
    public void SetScreen(int i)
    {
        curScreen = i;

        switch (i)
        {
            case -1:
                Loadout.SetActive(true);
                Character.SetActive(false);
                TeamAbuton.SetActive(false);
                TeamBbuton.SetActive(false);
                TeamZombiesButton.SetActive(false);
                Create.SetActive(false);
                Find.SetActive(false);
                Players.SetActive(false);
                Settings.SetActive(false);
                ChangeRegion.SetActive(false);
                HowToPlay.SetActive(false);
                Credits.SetActive(false);
                Login.SetActive(false);
            break;
            case 0:
                

                Loadout.SetActive(false);
                Character.SetActive(false);
                TeamAbuton.SetActive(false);
                TeamBbuton.SetActive(false);
				TeamZombiesButton.SetActive(false);

                Create.SetActive(true);
                // Re-applies the last chosen game mode, or "WaveZombies" if none has been saved,
                // by clicking the first SetGameModeButton whose ModeToSet matches. If none
                // matches, no mode is clicked.
                if (PlayerPrefs.HasKey("LastSelectedGameMode"))
                {
                    foreach (SetGameModeButton modeButton in Create.transform.GetComponentsInChildren<SetGameModeButton>())
                    {
                        if (modeButton.ModeToSet == PlayerPrefs.GetString("LastSelectedGameMode"))
                        {
                            // A PointerEventData with a null EventSystem is enough to drive the
                            // button's click handler by hand. The same object must also carry a
                            // MenuButton for the next line.
                            modeButton.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null));
                            modeButton.gameObject.GetComponent<MenuButton>().SetSelectedOnStart = true;
                            break;
                        }
                    }
                }else
                {
                    foreach (SetGameModeButton modeButton in Create.transform.GetComponentsInChildren<SetGameModeButton>())
                    {
                        if (modeButton.ModeToSet == "WaveZombies")
                        {
                            modeButton.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null));
                            modeButton.gameObject.GetComponent<MenuButton>().SetSelectedOnStart = true;
                            break;
                        }
                    }
                }

                Find.SetActive(false);
                Players.SetActive(false);
                Settings.SetActive(false);
                ChangeRegion.SetActive(false);
                HowToPlay.SetActive(false);
                Credits.SetActive(false);
                Login.SetActive(false);

                // The name field is prefilled from ConnectMenu.newRoomName each time the create
                // screen opens.
                MatchName.text = ConnectMenu.instance.newRoomName;

                RoundTime.Feed();
            break;
            case 1:
                Loadout.SetActive(false);
                Character.SetActive(false);
                TeamAbuton.SetActive(false);
                TeamBbuton.SetActive(false);
				TeamZombiesButton.SetActive(false);
                Create.SetActive(false);
                Find.SetActive(true);
                Players.SetActive(false);
                Settings.SetActive(false);
                ChangeRegion.SetActive(false);
                HowToPlay.SetActive(false);
                Credits.SetActive(false);
                Login.SetActive(false);

                FeedMatchList();
            break;
            case 2:
                Loadout.SetActive(false);
                Character.SetActive(false);
                TeamAbuton.SetActive(false);
                TeamBbuton.SetActive(false);
                TeamZombiesButton.SetActive(false);
                Create.SetActive(false);
                Find.SetActive(false);
                Players.SetActive(true);
                Login.SetActive(false);
                Settings.SetActive(false);
                ChangeRegion.SetActive(false);
                HowToPlay.SetActive(false);
                Credits.SetActive(false);

                // Picks the board matching activeLeaderboardId, redirects RankingScrollRectContent
                // to it and asks Authentication for that leaderboard's data.
                if(activeLeaderboardId == "WLR")
                {
                    RankingScrollRectContent = winLossLeaderboardContent;
                    winLossLeaderboard.SetActive(true);
                    killDeathLeaderboard.SetActive(false);
                    Authentication.instance.GetLeaderboard("WLR");
                }else if(activeLeaderboardId == "KDR")
                {
                    RankingScrollRectContent = killDeathLeaderboardContent;
                    winLossLeaderboard.SetActive(false);
                    killDeathLeaderboard.SetActive(true);
                    Authentication.instance.GetLeaderboard("KDR");
                }
            break;
            case 3:
                Loadout.SetActive(false);
                Character.SetActive(false);
                TeamAbuton.SetActive(false);
                TeamBbuton.SetActive(false);
                TeamZombiesButton.SetActive(false);
                Create.SetActive(false);
                Find.SetActive(false);
                Players.SetActive(false);
                Settings.SetActive(true);
                ChangeRegion.SetActive(false);
                HowToPlay.SetActive(false);
                Credits.SetActive(false);
                Login.SetActive(false);
            break;
            case 4:
                Loadout.SetActive(false);
                Character.SetActive(false);
                TeamAbuton.SetActive(false);
                TeamBbuton.SetActive(false);
                TeamZombiesButton.SetActive(false);
                Create.SetActive(false);
                Find.SetActive(false);
                Players.SetActive(false);
                Settings.SetActive(false);
                ChangeRegion.SetActive(true);
                HowToPlay.SetActive(false);
                Credits.SetActive(false);
                Login.SetActive(false);
            break;
            case 5:
                Loadout.SetActive(false);
                Character.SetActive(false);
                TeamAbuton.SetActive(false);
                TeamBbuton.SetActive(false);
                TeamZombiesButton.SetActive(false);
                Create.SetActive(false);
                Find.SetActive(false);
                Players.SetActive(false);
                Settings.SetActive(false);
                ChangeRegion.SetActive(false);
                HowToPlay.SetActive(true);
                Credits.SetActive(false);
                Login.SetActive(false);
            break;
            case 6:
                Loadout.SetActive(false);
                Character.SetActive(false);
                TeamAbuton.SetActive(false);
                TeamBbuton.SetActive(false);
                TeamZombiesButton.SetActive(false);
                Create.SetActive(false);
                Find.SetActive(false);
                Players.SetActive(false);
                Settings.SetActive(false);
                ChangeRegion.SetActive(false);
                HowToPlay.SetActive(false);
                Credits.SetActive(true);
                Login.SetActive(false);
            break;
            case 7:
                Loadout.SetActive(false);
                Character.SetActive(true);
                TeamAbuton.SetActive(true);
                TeamBbuton.SetActive(false);
                TeamZombiesButton.SetActive(false);
                Create.SetActive(false);
                Find.SetActive(false);
                Players.SetActive(false);
                Settings.SetActive(false);
                ChangeRegion.SetActive(false);
                HowToPlay.SetActive(false);
                Credits.SetActive(false);
                Login.SetActive(false);
            break;
            case 8:
                Loadout.SetActive(false);
                Character.SetActive(true);
                TeamAbuton.SetActive(true);
                TeamBbuton.SetActive(false);
                TeamZombiesButton.SetActive(false);
                Create.SetActive(false);
                Find.SetActive(false);
                Players.SetActive(false);
                Settings.SetActive(false);
                ChangeRegion.SetActive(false);
                HowToPlay.SetActive(false);
                Credits.SetActive(false);
                Login.SetActive(false);
            break;
            case 9:
                Loadout.SetActive(false);
                Character.SetActive(true);
                TeamAbuton.SetActive(false);
                TeamBbuton.SetActive(true);
                TeamZombiesButton.SetActive(false);
                Create.SetActive(false);
                Find.SetActive(false);
                Players.SetActive(false);
                Settings.SetActive(false);
                ChangeRegion.SetActive(false);
                HowToPlay.SetActive(false);
                Credits.SetActive(false);
                Login.SetActive(false);
            break;
            case 10:
                Loadout.SetActive(false);
                Character.SetActive(true);
                TeamAbuton.SetActive(false);
                TeamBbuton.SetActive(false);
                TeamZombiesButton.SetActive(true);
                Create.SetActive(false);
                Find.SetActive(false);
                Players.SetActive(false);
                Settings.SetActive(false);
                ChangeRegion.SetActive(false);
                HowToPlay.SetActive(false);
                Credits.SetActive(false);
                Login.SetActive(false);
            break;
            case 11:
                Loadout.SetActive(false);
                Character.SetActive(false);
                TeamAbuton.SetActive(false);
                TeamBbuton.SetActive(false);
                TeamZombiesButton.SetActive(false);
                Create.SetActive(false);
                Find.SetActive(false);
                Players.SetActive(false);
                Login.SetActive(true);
                Settings.SetActive(false);
                ChangeRegion.SetActive(false);
                HowToPlay.SetActive(false);
                Credits.SetActive(false);
            break;
        }
    }

    /// <summary>
    /// Steps forward and wraps to 0 past the last map. With 3 maps, index 2 becomes 0.
    /// </summary>
    public void NextMap()
    {
        if (ConnectMenu.instance.selectedMap + 1 < ConnectMenu.instance.allMaps.Count)
            ConnectMenu.instance.selectedMap += 1;
        else
            ConnectMenu.instance.selectedMap = 0;

        UpdateMapPreview();
    }

    /// <summary>
    /// Steps back and wraps to the last map. With 3 maps, index 0 becomes 2; with an empty map list
    /// it becomes -1.
    /// </summary>
    public void PreviousMap()
    {
        if (ConnectMenu.instance.selectedMap - 1 >= 0)
            ConnectMenu.instance.selectedMap -= 1;
        else
            ConnectMenu.instance.selectedMap = ConnectMenu.instance.allMaps.Count - 1;

        UpdateMapPreview();
    }

    /// <summary>
    /// Shows the selected map's name and preview. Each call builds a new Sprite over the whole
    /// preview texture, pivot at the bottom-left corner, so the texture must be set.
    /// </summary>
    public void UpdateMapPreview()
    {
        MapName.text = "Map: " + ConnectMenu.instance.allMaps[ConnectMenu.instance.selectedMap].mapName;
        Sprite mapSprite = Sprite.Create(ConnectMenu.instance.allMaps[ConnectMenu.instance.selectedMap].mapPreview, new Rect(0, 0, ConnectMenu.instance.allMaps[ConnectMenu.instance.selectedMap].mapPreview.width, ConnectMenu.instance.allMaps[ConnectMenu.instance.selectedMap].mapPreview.height), Vector2.zero);
        MapPreview.sprite = mapSprite;
    }

}
