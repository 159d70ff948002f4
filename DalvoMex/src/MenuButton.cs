/*
 * Drives one clickable UI menu button. Each click may first select the button through
 * MenuButtonHandler, with unlock checks for singleplayer enemies and game modes. It then
 * dispatches on its ButtonAction to login, lobby, in-game, region-connection, singleplayer setup
 * or scene-loading behaviour. Awake caches the resting color and scale, and the two Set methods
 * only change a target color. Update eases the Image color and the transform scale toward their
 * targets every frame, so a click's shrink springs back. When SetSelectedOnStart is set, Start
 * replays a click on its own, restoring the last singleplayer enemy saved in PlayerPrefs, and the
 * in-game disconnect runs as a coroutine that may rename the room before leaving it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using System.Collections;

public class MenuButton : MonoBehaviour, IPointerClickHandler
{
	
	/// <summary>
	/// Chooses which case of the switch in OnPointerClick runs and which unlock check gates
	/// selection.
	/// </summary>
	public ButtonAction action;
	
	/// <summary>
	/// Resting color read from the Image in Awake and restored as the target by
	/// SetButtonUnSelected.
	/// </summary>
	Color NormalColor;
	/// <summary>
	/// Set in the Inspector; a fully transparent value (alpha 0 or below) is replaced by white in
	/// Awake.
	/// </summary>
	public Color SelectedColor;
	
	/// <summary>
	/// Target color that Update blends toward; only SetButtonSelected and SetButtonUnSelected
	/// change it.
	/// </summary>
	Color curColor;

	/// <summary>
	/// Free-text category: "spEnemy" changes how Start restores selection, and "Game mode" makes
	/// selection depend on unlocked game modes.
	/// </summary>
	public string kind;
	/// <summary>
	/// When true, Start replays a click so this button begins selected.
	/// </summary>
	public bool SetSelectedOnStart;
	
	/// <summary>
	/// Scale captured before any click; Update always pulls the scale back toward it.
	/// </summary>
	Vector3 originalScale;
	
	bool oncePerLoad;
	
	
	/// <summary>
	/// Awake runs before Start, so NormalColor is known when Start calls SetButtonUnSelected; an
	/// Image on the same object is required.
	/// </summary>
	void Awake(){
		originalScale = transform.localScale;
		NormalColor = GetComponent<Image>().color;
		
		if (SelectedColor.a <= 0 )
			SelectedColor = Color.white;
	}
	
	
	// Use this for initialization
	void Start () {
		
		// Every button starts with NormalColor as its target, even one that Start then selects.
		SetButtonUnSelected();
		
		///Sp Enemy
		if (SetSelectedOnStart && kind == "spEnemy"){

			// && binds tighter than ||, so the leaderboard panel check applies only to the LOGIN
			// scene; in "Singleplayer menu" or "Main" the scene name alone is enough.
			if (Application.loadedLevelName == "Singleplayer menu" || Application.loadedLevelName == "Main" || Application.loadedLevelName == "LOGIN" && LoginInterface.instance.leaderboardSpPanel.activeInHierarchy){

				// Only the button whose action matches the saved LastSpEnemy value replays a
				// click, e.g. "Humans" picks the FightAgainstSoldiers button; with nothing saved,
				// none match.
				if (PlayerPrefs.GetString("LastSpEnemy") == "Zombies" && action == ButtonAction.FightAgainstZombies){
					
					MenuButtonHandler.instance.SetButton (this);
					// A freshly built PointerEventData has clickTime 0, so the singleplayer cases
					// in OnPointerClick apply the choice without loading the "Singleplayer menu"
					// scene again.
					OnPointerClick (new PointerEventData( FindObjectOfType<EventSystem>()));

				} else if (PlayerPrefs.GetString("LastSpEnemy") == "Humans" && action == ButtonAction.FightAgainstSoldiers){

					MenuButtonHandler.instance.SetButton (this);
					OnPointerClick (new PointerEventData( FindObjectOfType<EventSystem>()));

				} else if (PlayerPrefs.GetString("LastSpEnemy") == "ImZombie" && action == ButtonAction.ImZombie){
				
					MenuButtonHandler.instance.SetButton (this);
					OnPointerClick (new PointerEventData( FindObjectOfType<EventSystem>()));

				}
			
			}
		
		
		///Any other
		} else if (SetSelectedOnStart && kind != "spEnemy"){

			// Buttons of any other kind replay a click under the same scene test, with no
			// saved-value match needed.
			if (Application.loadedLevelName == "Singleplayer menu" || Application.loadedLevelName == "Main" || Application.loadedLevelName == "LOGIN" && LoginInterface.instance.leaderboardSpPanel.activeInHierarchy){

				MenuButtonHandler.instance.SetButton (this);
				OnPointerClick (new PointerEventData( FindObjectOfType<EventSystem>()));
			
			}
		
		}
	
	}

	
	// Update is called once per frame
	void Update () {
		
		// Lerp clamps its factor to 1, so at 60 fps the color closes about 42% (25/60) of the gap
		// per frame, and it snaps outright once a frame takes 40 ms or more.
		GetComponent<Image>().color = Color.Lerp( GetComponent<Image>().color, curColor, 25*Time.deltaTime );
		
		// At 60 fps the factor is 0.25, so 0.75 of the gap remains after each frame; after 12
		// frames about 3% of a click's 0.5 shrink is left.
		transform.localScale = Vector3.Lerp( transform.localScale, originalScale, 15*Time.deltaTime );
		
	}
	
	
	/// <summary>
	/// Only sets the target; the visible color follows over the next frames through Update.
	/// </summary>
	public void SetButtonSelected(){
		
		curColor = SelectedColor;
		
	}
	
	
	public void SetButtonUnSelected(){
		
		curColor = NormalColor;
		
	}
	
	
	/// <summary>
	/// Called by the EventSystem on a real click and directly by Start with synthetic data. The
	/// if-chain decides selection and the switch then performs the action, so a locked enemy or
	/// mode still reaches its case, which shows the unlock popup.
	/// </summary>
	public void OnPointerClick(PointerEventData data)
	{	
		// Subtracts 0.5 on each axis; from a scale of 1 the button drops to 0.5 and Update grows
		// it back, giving the press bounce.
		transform.localScale += new Vector3(-0.5f,-0.5f,-0.5f);
		
		// Enemy buttons become selected only when their enemy name is in unlockedEnemys.
		if (action == ButtonAction.ImZombie){

			if (DalvoMex.Utilities.Unity.Singleton.Singleton<SingleplayerCreateMenu>.Instance.unlockedEnemys.Contains("ImZombie"))
				MenuButtonHandler.instance.SetButton (this);

		} else if (action == ButtonAction.FightAgainstSoldiers){

			if (DalvoMex.Utilities.Unity.Singleton.Singleton<SingleplayerCreateMenu>.Instance.unlockedEnemys.Contains("Humans"))
				MenuButtonHandler.instance.SetButton (this);			

		} else if (action == ButtonAction.FightAgainstZombies){

			if (DalvoMex.Utilities.Unity.Singleton.Singleton<SingleplayerCreateMenu>.Instance.unlockedEnemys.Contains("Zombies"))
				MenuButtonHandler.instance.SetButton (this);			

		} else if (kind == "Game mode"){

			// Within the "Game mode" kind, an action other than these four never calls SetButton.
			if (action == ButtonAction.FindObject){
				
				if (DalvoMex.Utilities.Unity.Singleton.Singleton<SingleplayerCreateMenu>.Instance.unlockedGameModes.Contains("SpFind Object"))
					MenuButtonHandler.instance.SetButton (this);
				
			} else if (action == ButtonAction.KillANumberOfZombies){
				
				if (DalvoMex.Utilities.Unity.Singleton.Singleton<SingleplayerCreateMenu>.Instance.unlockedGameModes.Contains("SpKill a number of zombies"))
					MenuButtonHandler.instance.SetButton (this);
				
			} else if (action == ButtonAction.TimeToSurvive){

				if (DalvoMex.Utilities.Unity.Singleton.Singleton<SingleplayerCreateMenu>.Instance.unlockedGameModes.Contains("SpTime"))
					MenuButtonHandler.instance.SetButton (this);

			} else if (action == ButtonAction.WaveSystem){

				if (DalvoMex.Utilities.Unity.Singleton.Singleton<SingleplayerCreateMenu>.Instance.unlockedGameModes.Contains("SpWave"))
					MenuButtonHandler.instance.SetButton (this);
			
			}


		} else
			MenuButtonHandler.instance.SetButton (this);


		// The action runs whether or not the button was selected above.
		switch (action)
		{

			
			//First Login Scens
		case ButtonAction.GoLoginMain: LoginInterface.instance.SetScreen(0);
			break;

		case ButtonAction.ShowRegister: LoginInterface.instance.SetScreen(1);
			break;

		// Passes the three field texts as typed, including the confirmation.
		case ButtonAction.Register: Authentication.instance.Register(  LoginInterface.instance.RegisterUsername.text, LoginInterface.instance.RegisterPassword.text, LoginInterface.instance.RegisterPasswordConfirm.text );
			break;

		case ButtonAction.Login: Authentication.instance.Login(  LoginInterface.instance.Username.text, LoginInterface.instance.Password.text );
			break;

		case ButtonAction.Recover: 
		
			// When recovery is opened from the LOGIN scene's first menu, the login panel is shown
			// and the other two hidden before switching to the recovery screen.
			if (Application.loadedLevelName == "LOGIN"){
			
				UIHandler.instance.LoginInterface.SetActive (true);
				UIHandler.instance.FirstMenu.SetActive (false);
				UIHandler.instance.UserInfoAndRegionSelect.SetActive (false);
			
			}


			LoginInterface.instance.SetScreen(2);
			break;

		case ButtonAction.DoRecover: 
			Authentication.instance.Recover(  LoginInterface.instance.RecoverUsername.text );
			break;

		case ButtonAction.PlayAsGuest:
			// The guest account is created before the welcome window reads MyAccount's username,
			// experience and level, so this order must be kept.
			AccountUtility.GenerateGuest();
			UIHandler.instance.FirstMenu.SetActive (false);
			UIHandler.instance.LoginInterface.SetActive (false);
			UIHandler.instance.UserInfoAndRegionSelect.SetActive (true);
			
			WelcomeWindowBehaviour.instance.SetUserInfo( Authentication.instance.MyAccount.username, Authentication.instance.MyAccount.experience, Authentication.instance.MyAccount.level );
			break;

		case ButtonAction.JoinRegionUS: 

			// An empty username gets a guest account before connecting.
			if (string.IsNullOrEmpty ( Authentication.instance.MyAccount.username ))
				AccountUtility.GenerateGuest();

			Feedback.ShowPopup( "Connecting to region", 1000 );
			Feedback.instance.Loading.SetActive( true );

			// Leaves the lobby and drops any live connection before ConnectToRegion; the
			// regionConnected label is set before the connect call.
			PhotonNetwork.LeaveLobby();
			if (PhotonNetwork.connected)
				PhotonNetwork.Disconnect();

			ConnectMenu.instance.regionConnected = "USA";
			PhotonNetwork.ConnectToRegion( CloudRegionCode.us, ConnectMenu.instance.GameVersion );

			break;

		case ButtonAction.JoinRegionEU: 

			// Same sequence as the US case, without leaving the lobby first.
			if (string.IsNullOrEmpty ( Authentication.instance.MyAccount.username ))
				AccountUtility.GenerateGuest();

			Feedback.ShowPopup( "Connecting to region", 1000 );
			Feedback.instance.Loading.SetActive( true );

			if (PhotonNetwork.connected)
				PhotonNetwork.Disconnect();
			
			ConnectMenu.instance.regionConnected = "Europe";
			PhotonNetwork.ConnectToRegion( CloudRegionCode.eu, ConnectMenu.instance.GameVersion );

			break;

		case ButtonAction.JoinRegionAS: 

			if (string.IsNullOrEmpty ( Authentication.instance.MyAccount.username ))
				AccountUtility.GenerateGuest();

			Feedback.ShowPopup( "Connecting to region", 1000 );
			Feedback.instance.Loading.SetActive( true );

			if (PhotonNetwork.connected)
				PhotonNetwork.Disconnect();
			
			ConnectMenu.instance.regionConnected = "Asia";
			PhotonNetwork.ConnectToRegion( CloudRegionCode.asia, ConnectMenu.instance.GameVersion );

			break;

		case ButtonAction.ShowLoadout: LobbyInterface.instance.SetScreen(-1);
			break;
			
		case ButtonAction.ShowCreate: LobbyInterface.instance.SetScreen(0);
			// Opening the create screen refreshes its map preview.
			LobbyInterface.instance.UpdateMapPreview();
			break;
			
		case ButtonAction.ShowFind: LobbyInterface.instance.SetScreen(1);
			// Opening the find screen refills the match list each time.
			LobbyInterface.instance.FeedMatchList();
			break;
			
		case ButtonAction.ShowPlayers: 
		
			// Guest accounts get screen 11 instead of the player list on screen 2.
			if (Authentication.instance.MyAccount.IsGuest)
				LobbyInterface.instance.SetScreen(11);
			else
				LobbyInterface.instance.SetScreen(2);

			break;
			
		case ButtonAction.GetTop: Authentication.instance.GetBestPlayers();
			break;
			
		case ButtonAction.GetWorst: Authentication.instance.GetWorstPlayers();
			break;
			
		// The loading overlay is shown before CreateRoom so it covers room creation.
		case ButtonAction.CreateRoom: Feedback.instance.Loading.SetActive(true);
			ConnectMenu.instance.CreateRoom();
			break;
			
		case ButtonAction.OpenMenuSettings: LobbyInterface.instance.SetScreen(3);
			break;
			
		case ButtonAction.OpenChangeRegion: LobbyInterface.instance.SetScreen(4);
			
			ServerChose.chooseserverondisconect();
			
			break;
			
		case ButtonAction.IngameResume: 
			// Re-enables the weapon grid before hiding the in-game screens with -1.
			RoomMultiplayerMenu.instance.weaponsAvailableGrid.SetActive( true );
			
			IngameInterface.instance.SetScreen(-1);
			break;
			
		case ButtonAction.IngameChangeTeam: 
			// Any TeamName other than team_1's, including a missing property, moves the player to
			// team_1.
			if ((string)PhotonNetwork.player.customProperties["TeamName"] == RoomMultiplayerMenu.instance.team_1.teamName )
				RoomMultiplayerMenu.instance.SwapTeams( RoomMultiplayerMenu.instance.team_2.teamName );

			else
				RoomMultiplayerMenu.instance.SwapTeams( RoomMultiplayerMenu.instance.team_1.teamName );
			break;
			
		case ButtonAction.IngameSettings: IngameInterface.instance.SetScreen(2);
			break;
			
		case ButtonAction.IngameDisconnect: 
			Feedback.ShowPopup("LOADING", 10);
			Feedback.instance.Loading.SetActive( true );

			// Runs as a coroutine because the disconnect waits one second before leaving the room.
			StartCoroutine( _IngameDisconnect() );

			break;
			
		case ButtonAction.JoinTeam: 
		
			// Joining is blocked while in a vehicle; the return leaves OnPointerClick at once.
			if (VehicleDetector.instance != null && VehicleDetector.instance.CurrentVehicle != null)
			{
				Feedback.ShowPopup("Exit your Vehicle first!", 1.0f);
				return;
			}
		
			// A TeamID of 0 means team_1; any other value means team_2.
			if (GetComponent<TeamPicker>().TeamID == 0 ){
				
				// If IsDisbalanced returns true for the chosen team, the click does nothing.
				if ( !RoomMultiplayerMenu.instance.IsDisbalanced( RoomMultiplayerMenu.instance.team_1.teamName ))  {

					RoomMultiplayerMenu.instance.SpawnPlayer( RoomMultiplayerMenu.instance.team_1.teamName );
					RoomMultiplayerMenu.instance.gameObject.SendMessage("PlayerJoinedTeam", RoomMultiplayerMenu.instance.team_1.teamName , SendMessageOptions.DontRequireReceiver);

					// If SpawnPlayer left no Player object, SwapTeams is called with the same team
					// name.
					if (!RoomMultiplayerMenu.instance.Player){
						RoomMultiplayerMenu.instance.SwapTeams( RoomMultiplayerMenu.instance.team_1.teamName );
					}

				}
				
			} else {
				
				if ( !RoomMultiplayerMenu.instance.IsDisbalanced( RoomMultiplayerMenu.instance.team_2.teamName )) {

					RoomMultiplayerMenu.instance.SpawnPlayer( RoomMultiplayerMenu.instance.team_2.teamName );
					RoomMultiplayerMenu.instance.gameObject.SendMessage("PlayerJoinedTeam", RoomMultiplayerMenu.instance.team_2.teamName , SendMessageOptions.DontRequireReceiver);


					if (!RoomMultiplayerMenu.instance.Player){
						RoomMultiplayerMenu.instance.SwapTeams( RoomMultiplayerMenu.instance.team_2.teamName );
					}

				}
			
			}

			break;
			
			//Lobby  scenes
		case ButtonAction.HowToPlay: LobbyInterface.instance.SetScreen(5);
			break;
			
		case ButtonAction.Character: LobbyInterface.instance.SetScreen(7);
			break;
			
		case ButtonAction.Join: IngameInterface.instance.SetScreen(10);
			
			break;
			
		case ButtonAction.MyCharacter: IngameInterface.instance.SetScreen(8);
			// Outside Main, a DM game always shows team screen 4. Otherwise the TeamName property
			// picks the SWAT or Mercenary screen, which in Main is lobby screen 8 or 9 instead of
			// a TeamButton screen; any other team name only switches IngameInterface to screen 8.
			if (SceneManager.GetActiveScene().name != "Main" && RoomMultiplayerMenu.instance.gameMode=="DM"){
				TeamButton.instance.SetScreen( 4 );
			} else  if ( (string) PhotonNetwork.player.customProperties["TeamName"] == "SWAT"){
				
				if (SceneManager.GetActiveScene().name != "Main")
					TeamButton.instance.SetScreen( 1 );
				else
					LobbyInterface.instance.SetScreen(8);
				
			} else  if ( (string) PhotonNetwork.player.customProperties["TeamName"] == "Mercenary"){

				if (SceneManager.GetActiveScene().name != "Main")
					TeamButton.instance.SetScreen( 2 );
				else
					LobbyInterface.instance.SetScreen(9);
				
			}
			
			break;
			
		case ButtonAction.TeamAbuton: 
			
			Debug.Log(" a Character On" + ButtonAction.TeamAbuton );
		
			if (SceneManager.GetActiveScene().name != "Main")
				TeamButton.instance.SetScreen( 1 );
			else
				LobbyInterface.instance.SetScreen(8);
			
			break;
			
		case ButtonAction.TeamBbuton: 

			Debug.Log(" b Character On" + ButtonAction.TeamBbuton  );

			if (SceneManager.GetActiveScene().name != "Main")
				TeamButton.instance.SetScreen( 2 );
			else
				LobbyInterface.instance.SetScreen(9);
			
			break;
			
		case ButtonAction.TeamZombiesButton:
			
			if (SceneManager.GetActiveScene().name != "Main")
				TeamButton.instance.SetScreen( 3 );
			else
				LobbyInterface.instance.SetScreen(10);
			
			break;
			
		case ButtonAction.MyWeapons: 
			
			// Shows the weapons panel and hides the four other in-game panels.
			IngameInterface.instance.MyWeapons.SetActive(true);
			IngameInterface.instance.DMBoard.gameObject.SetActive(false);
			IngameInterface.instance.Character.SetActive(false);
			IngameInterface.instance.Scores.SetActive(false);
			IngameInterface.instance.Menu.SetActive(false);
			
			break;
			
		case ButtonAction.Credits: LobbyInterface.instance.SetScreen(6);
			break;
			
		case ButtonAction.RefreshServerList: 
			LobbyInterface.instance.FeedMatchList();
			break;

		case ButtonAction.OpenMoreGames:
			Application.OpenURL( "http://www.games-portal.example/links/pixelar-vehicle-wars.php?more" );
			break;

		case ButtonAction.OpenDeveloperGames:
			Application.OpenURL( "http://www.studio-games.example/" );
			break;

		case ButtonAction.OpenPlayStoreDiana:
			// Runs a window.open script in the page hosting a web build.
			Application.ExternalEval("window.open(\"https://play.google.com/store/apps/developer?id=ExampleDeveloperOne\")");
			break;

		case ButtonAction.OpenPlayStoreTata:
			Application.ExternalEval("window.open('https://play.google.com/store/apps/developer?id=ExampleDeveloperTwo','_blank')");
			break;

		case ButtonAction.KeepStats:
			// Both stats choices only record the flag on Authentication and close the
			// keep-or-reset panel.
			Authentication.instance.keepStats = true;
			LoginInterface.instance.keepOrResetStatsPanel.SetActive (false);
			break;


		case ButtonAction.ResetStats:
			Authentication.instance.keepStats = false;
			LoginInterface.instance.keepOrResetStatsPanel.SetActive (false);
			break;

		case ButtonAction.OpenWinLooseLeaderboard:
			// Both leaderboard buttons open screen 2 and differ only in the board id they set
			// first.
			LobbyInterface.instance.activeLeaderboardId = "WLR";
			LobbyInterface.instance.SetScreen (2);
			break;

		case ButtonAction.OpenKillDeathLeaderboard:
			LobbyInterface.instance.activeLeaderboardId = "KDR";
			LobbyInterface.instance.SetScreen (2);
			break;

		//Main menu from first scene
		case ButtonAction.ShowLogin:
			UIHandler.instance.LoginInterface.SetActive (true);
			UIHandler.instance.UserInfoAndRegionSelect.SetActive (false);
			UIHandler.instance.FirstMenu.SetActive (false);
			break;
		
		case ButtonAction.GoToFirstMenu:
			
			Destroy( ConnectMenu.instance.gameObject );

			Application.LoadLevel("LOGIN");
			break;	

		case ButtonAction.CreateAccountFirstScene:
			
			UIHandler.instance.LoginInterface.SetActive (true);
			UIHandler.instance.UserInfoAndRegionSelect.SetActive (false);
			UIHandler.instance.FirstMenu.SetActive (false);
			
			LoginInterface.instance.SetScreen(1);
			break;	
			
		case ButtonAction.LogOut:
			
			// Disconnects and destroys the Authentication object, dropping the current account,
			// before returning to LOGIN.
			PhotonNetwork.Disconnect();

			Destroy( Authentication.instance.gameObject );
			
			Feedback.ShowPopup("LOADING", 10);
			Application.LoadLevel("LOGIN");
			break;	

		///Singleplayer
		case ButtonAction.FightAgainstZombies:

			// Picking the current enemy again does nothing; unlike the other two enemies, zombies
			// are not checked against unlockedEnemys in this case.
			if (ConnectMenu.instance.enemyType != "Zombies"){
				DalvoMex.Utilities.Unity.Singleton.Singleton<SingleplayerCreateMenu>.Instance.SetEnemy("Zombies");
				PlayerPrefs.SetString("LastSpEnemy", "Zombies");
				// Switching enemy resets the remembered mode to find-object.
				PlayerPrefs.SetString("LastSpMode", "SpFind Object");
				
				// The key is built from enemyType as it reads after SetEnemy; when absent, it is
				// seeded with a ';'-terminated list holding only "SpFind Object".
				if (!PlayerPrefs.HasKey(ConnectMenu.instance.enemyType+"UnlockedGameModes"))
					PlayerPrefs.SetString(ConnectMenu.instance.enemyType+"UnlockedGameModes", "SpFind Object;");

				// Only a real click with a non-zero clickTime reloads the menu scene; Start's
				// synthetic click has 0 and keeps the current scene.
				if (data.clickTime != 0){
					Application.LoadLevel("Singleplayer menu");
				}
			}

		break;

		case ButtonAction.FightAgainstSoldiers:

			if (DalvoMex.Utilities.Unity.Singleton.Singleton<SingleplayerCreateMenu>.Instance.unlockedEnemys.Contains("Humans")){		
				if (ConnectMenu.instance.enemyType != "Humans"){
					DalvoMex.Utilities.Unity.Singleton.Singleton<SingleplayerCreateMenu>.Instance.SetEnemy("Humans"); 
					PlayerPrefs.SetString("LastSpEnemy", "Humans");
					PlayerPrefs.SetString("LastSpMode", "SpFind Object");
					
					if (!PlayerPrefs.HasKey(ConnectMenu.instance.enemyType+"UnlockedGameModes"))
						PlayerPrefs.SetString(ConnectMenu.instance.enemyType+"UnlockedGameModes", "SpFind Object;");

					if (data.clickTime != 0){
						Application.LoadLevel("Singleplayer menu");
					}
				}
					
			} else
				Feedback.ShowPopup( "To unlock this enemy type you need to complete all maps for all modes", 4 );

		break;

		case ButtonAction.ImZombie:
			
			if (DalvoMex.Utilities.Unity.Singleton.Singleton<SingleplayerCreateMenu>.Instance.unlockedEnemys.Contains("ImZombie")){			
				if (ConnectMenu.instance.enemyType != "ImZombie")
				{
					DalvoMex.Utilities.Unity.Singleton.Singleton<SingleplayerCreateMenu>.Instance.SetEnemy("ImZombie"); 
					PlayerPrefs.SetString("LastSpEnemy", "ImZombie");
					PlayerPrefs.SetString("LastSpMode", "SpFind Object");
					
					if (!PlayerPrefs.HasKey(ConnectMenu.instance.enemyType+"UnlockedGameModes"))
						PlayerPrefs.SetString(ConnectMenu.instance.enemyType+"UnlockedGameModes", "SpFind Object;");

					if (data.clickTime != 0){
						Application.LoadLevel("Singleplayer menu");
					}

				}

			} else
				Feedback.ShowPopup( "To unlock this enemy type you need to complete all maps for all modes", 4 );

		break;

		case ButtonAction.FindObject:
			
			// Find-object has no unlock check here; it is the mode each enemy's list is seeded
			// with.
			DalvoMex.Utilities.Unity.Singleton.Singleton<SingleplayerCreateMenu>.Instance.SetGameMode("SpFind Object");
			PlayerPrefs.SetString("LastSpMode", "SpFind Object");

			if (data.clickTime != 0){
				Application.LoadLevel("Singleplayer menu");
			}

		break;

		case ButtonAction.KillANumberOfZombies:
			
			// Each later mode is gated by unlockedGameModes, and its popup names the mode to
			// finish first: kills after find-object, time after kills, waves after time.
			if (DalvoMex.Utilities.Unity.Singleton.Singleton<SingleplayerCreateMenu>.Instance.unlockedGameModes.Contains("SpKill a number of zombies")){
				DalvoMex.Utilities.Unity.Singleton.Singleton<SingleplayerCreateMenu>.Instance.SetGameMode("SpKill a number of zombies");
				PlayerPrefs.SetString("LastSpMode", "SpKill a number of zombies");
				

				if (data.clickTime != 0){
					Application.LoadLevel("Singleplayer menu");
				}
			} else
				Feedback.ShowPopup( "You must complete every map for the find object game mode before you unlock this game mode.", 4 );

		break;

		case ButtonAction.TimeToSurvive:
			
			if (DalvoMex.Utilities.Unity.Singleton.Singleton<SingleplayerCreateMenu>.Instance.unlockedGameModes.Contains("SpTime")){
				DalvoMex.Utilities.Unity.Singleton.Singleton<SingleplayerCreateMenu>.Instance.SetGameMode("SpTime");
				PlayerPrefs.SetString("LastSpMode", "SpTime");

				if (data.clickTime != 0){
					Application.LoadLevel("Singleplayer menu");
				}
			} else
				Feedback.ShowPopup( "You must complete every map for the kills game mode before you unlock this game mode.", 4 );

		break;

		case ButtonAction.WaveSystem:
			
			if (DalvoMex.Utilities.Unity.Singleton.Singleton<SingleplayerCreateMenu>.Instance.unlockedGameModes.Contains("SpWave")){
				DalvoMex.Utilities.Unity.Singleton.Singleton<SingleplayerCreateMenu>.Instance.SetGameMode("SpWave");
				PlayerPrefs.SetString("LastSpMode", "SpWave");

				if (data.clickTime != 0){
					Application.LoadLevel("Singleplayer menu");
				}
			} else
				Feedback.ShowPopup( "You must complete every map for the time survival game mode before you unlock this game mode.", 4 );

		break;

		case ButtonAction.LoadMapSp: 
		
			// The popup and loading overlay are shown before selectedMap starts loading
			// asynchronously.
			Feedback.ShowPopup( "LOADING", 1000 );
			Feedback.instance.Loading.SetActive( true );

			SceneManager.LoadSceneAsync(DalvoMex.Utilities.Unity.Singleton.Singleton<SingleplayerCreateMenu>.Instance.selectedMap);
			
			break;

		case ButtonAction.ChooseMapSp: 

			DalvoMex.Utilities.Unity.Singleton.Singleton<SingleplayerCreateMenu>.Instance.SetScreen (SingleplayerCreateMenu.SingleplayerCreateMenuScreens.Maps);

			break;

		case ButtonAction.RestartSp:

			DalvoMex.Utilities.Unity.Singleton.Singleton<SinglePlayerGameManager>.Instance.Restart ();

			break;

		///Inegame
		case ButtonAction.SwapWeaponUiButton:
			
			// For the player, sibling index i maps to weapon slot i+2, e.g. the first button
			// (index 0) picks slot 2; break leaves the loop, so the changed j is not reused.
			if (AmmoDisplay.instance.mode==AmmoDisplayMode.Player)
			{
				for (int j=0; j<transform.parent.childCount; j++){
					if (transform.parent.GetChild(j).gameObject == gameObject){
						j+=2;
						WeaponManager.instance.TouchSwitchWeapon(j);
						break;
					}
				}	
			}
			else
			{
				// In a vehicle, the raw sibling index is passed; a helicopter component wins over
				// a vehicle component, and with neither nothing happens.
				HelicopterBehaviour helicopter = AmmoDisplay.instance.CurrentVehicle.GetComponent<HelicopterBehaviour>();
				VehicleBehaviour vehicle = AmmoDisplay.instance.CurrentVehicle.GetComponent<VehicleBehaviour>();
				if (helicopter)
				{
					for (int j=0; j<transform.parent.childCount; j++){
						if (transform.parent.GetChild(j).gameObject == gameObject){
							helicopter.TouchSwitchWeapon(j);
							break;
						}
					}	
				}
				else if (vehicle)
				{
					for (int j=0; j<transform.parent.childCount; j++){
						if (transform.parent.GetChild(j).gameObject == gameObject){
							vehicle.TouchSwitchWeapon(j);
							break;
						}
					}
				}
			}
			break;
			
		case ButtonAction.Exit: Application.Quit();
			break;

			
		case ButtonAction.ContinueToNextMap: 

			// Values carried in Save are copied to ConnectMenu and the AiSpawner before the Save
			// component is destroyed; match time is divided by 60, e.g. 300 seconds gives 5.
			if (Save.Instance){
				ConnectMenu.instance.zombiesToKill = Save.Instance.aiToKill;
				ConnectMenu.instance.MatchTime = Save.Instance.matchTimeInSeconds / 60;
				DalvoMex.Utilities.Unity.Singleton.Singleton< AiSpawner>.Instance.matchTimeInSeconds = Save.Instance.matchTimeInSeconds / 60;
				ConnectMenu.instance.maxAi = Save.Instance.maxAi;
				ConnectMenu.instance.objectsToFind = Save.Instance.numberOfCollectibleObjectsToSpawn;
				Destroy (Save.Instance);
			}

			// An empty nextMap leaves the player in the current scene.
			if (!string.IsNullOrEmpty( DalvoMex.Utilities.Unity.Singleton.Singleton<SinglePlayerGameManager>.Instance.nextMap ))
				Application.LoadLevel( DalvoMex.Utilities.Unity.Singleton.Singleton<SinglePlayerGameManager>.Instance.nextMap );
			
			break;
			
		}
		
	}
	
	
	
	/// <summary>
	/// Exits any vehicle, lets a master client with other players pick a new room name, waits one
	/// second, then leaves the room and loads a menu scene.
	/// </summary>
	IEnumerator _IngameDisconnect(){
		
		// Exceptions from exiting the vehicle are swallowed so the disconnect still goes on.
		try{
			if (VehicleDetector.instance!=null && VehicleDetector.instance.CurrentVehicle!=null )
			{
				if (VehicleDetector.instance.CurrentVehicle.GetComponent<VehicleBehaviour>()!=null )
					VehicleDetector.instance.CurrentVehicle.GetComponent<VehicleBehaviour>().ExitVehicle();
				
				if (VehicleDetector.instance.CurrentVehicle.GetComponent<HelicopterBehaviour>()!=null )
					VehicleDetector.instance.CurrentVehicle.GetComponent<HelicopterBehaviour>().ExitVehicle();
				
			}
		}catch {}
		

		// Only the master client renames, and only while other players remain in the room.
		if	(PhotonNetwork.isMasterClient && PhotonNetwork.room.playerCount > 1)
		{
			int numericPart;
		
			string roomNewName;
		
			
			// Uses the name up to the first ':'. If that part has at least four characters and its
			// last four parse as an integer, they are replaced by Random.Range(0, 9999), which
			// yields 0 to 9998 since the int maximum is exclusive; e.g. "Arena1234:x" gives
			// "Arena" plus 57, "Arena57", because the number is not padded.
			if ( PhotonNetwork.room.name.Split(":".ToCharArray())[0].Length>=4 && int.TryParse( PhotonNetwork.room.name.Split(":".ToCharArray())[0].Substring( PhotonNetwork.room.name.Split(":".ToCharArray())[0].Length-4, 4) , out numericPart )) {
				numericPart = Random.Range(0, 9999);
				roomNewName = PhotonNetwork.room.name.Split(":".ToCharArray())[0].Substring(0, PhotonNetwork.room.name.Split(":".ToCharArray())[0].Length-4) + numericPart ;
			
			}
			else
			{
				// Otherwise the random number is appended, e.g. "Arena:x" becomes "Arena" followed
				// by a number such as 4810.
				roomNewName = PhotonNetwork.room.name.Split(":".ToCharArray())[0] + Random.Range(0, 9999);
			}
			
			Debug.Log( roomNewName );
			// The new name is kept on ConnectMenu and also saved under "RoomName".
			ConnectMenu.instance.newRoomName = roomNewName;
			
			
			PlayerPrefs.SetString("RoomName", roomNewName );

		}

		// The one-second wait comes before LeaveRoom.
		yield return new WaitForSeconds(1);

		PhotonNetwork.LeaveRoom();
		// When the SinglePlayerGameManager singleton is present, "Singleplayer menu" loads;
		// otherwise "Main" loads.
		if (DalvoMex.Utilities.Unity.Singleton.Singleton<SinglePlayerGameManager>.Instance){
			Application.LoadLevel ("Singleplayer menu");
		}
		else
			Application.LoadLevel ("Main");
		
	}
}
