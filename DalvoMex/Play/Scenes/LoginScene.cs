// The host's part of the "LOGIN" scene file: first menu, login/register/recover, welcome panel, the
// objects that live from here on (Authentication, GameResources, Feedback, ConnectMenu), links and the 3D link buttons.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Play.SceneKit;

namespace Play
{
	public static class LoginScene
	{
		public const string Name = "LOGIN";

		// Help texts the Inspector holds on the screens' labels.
		public const string LoginHelp = "Login , Create New Account or Recover your Password\n- Recover Your rank by Login\n-To see Leader Board you need to login to your account\n- If you want to submit your offline rank to your account will not work ";
		public const string RecoverHelp = "Enter the email of your account and we will send you your password.";

		public static void Build()
		{
			// The camera sits 10 units in front of the origin, where MainMenuButtons lays its 3D
			// boxes out at z 0 (x from -3 to 3, Quit at y -2).
			MainCamera(new Vector3(0, 1, -10));
			EventSystem();

			// Managers and FeedbackCanvas skip the objects that survive from an earlier load, so
			// Build can run on every visit to LOGIN without placing them twice.
			Managers();
			FeedbackCanvas();

			GameObject canvas = Canvas("Canvas");
			UIHandler ui = Add<UIHandler>(canvas);

			GameObject firstMenu = FirstMenu(canvas);
			// The LoginInterface comes back through out so SingleplayerPanels can hand it the
			// profile and leaderboard panels it creates.
			GameObject login = LoginInterfacePanel(canvas, out LoginInterface li);
			GameObject welcome = WelcomePanel(canvas);
			SingleplayerPanels(canvas, li);
			Links(canvas);

			// UIHandler only gets references here, after all three panels exist, because its
			// fields need the created objects.
			ui.FirstMenu = firstMenu;
			ui.LoginInterface = login;
			ui.UserInfoAndRegionSelect = welcome;

			GameObject popup = Obj("PopupInfoMessage", canvas);
			Add<Text>(popup);
			Add<PopupInfoMessage>(popup);

			MainMenuButtons();
		}

		// Scene objects without UI. GameResources and Feedback keep themselves across loads, so a
		// second visit of LOGIN finds them alive and does not place them again.
		static void Managers()
		{
			// Authentication is placed on every load and always starts with a new Account and an
			// empty name list, unlike GameResources and Feedback.
			Add<Authentication>(Obj("Authentication"), a =>
			{
				a.MyAccount = new Account();
				a.possiblePlayerNames = new List<string>();
			});

			// Unity's bool test on the instance also treats a destroyed object as missing, so a
			// new GameResources is made in that case too.
			if (!GameResources.instance)
				GameResourcesObject();

			// ConnectMenu is set up by MainScene.ConnectMenuInspector, the same initializer
			// MainScene uses.
			Add<ConnectMenu>(Obj("ConnectMenu"), MainScene.ConnectMenuInspector);
			Add<Settings>(Obj("Settings"));
			Add<MenuButtonHandler>(Obj("MenuButtonHandler"));
			Add<Audio>(Obj("Audio"));
			Add<AdsStart>(Obj("AdsStart"));
			Add<checkwebforpirate>(Obj("checkwebforpirate"));
		}

		/// <summary>
		/// Returns the created component so a caller can keep a reference to it.
		/// </summary>
		public static GameResources GameResourcesObject()
		{
			return Add<GameResources>(Obj("GameResources"), g =>
			{
				g.baseExp = 100;
				g.ExpForKill = 20;
				g.GameWeapons = PlayerPrefab.Weapons();
				g.levelUpClip = Clip("Sounds/levelUp");
				// Eleven slots filled by the loop: index i gets "Sounds/killSpree" + (i + 1), so
				// index 0 holds killSpree1 and index 10 holds killSpree11.
				g.KillSpreeClips = new AudioClip[11];
				for (int i = 0; i < g.KillSpreeClips.Length; i++)
					g.KillSpreeClips[i] = Clip("Sounds/killSpree" + (i + 1));
			});
		}

		// The popup canvas (Feedback keeps its root across loads and raises its Canvas order).
		static void FeedbackCanvas()
		{
			// A Feedback kept from an earlier load already owns a popup canvas, so nothing is
			// built again.
			if (Feedback.instance)
				return;

			GameObject canvas = Canvas("FeedbackCanvas", 2);
			// The popup and the Loading panel are created hidden (false); Feedback only receives
			// references to them.
			GameObject popup = Panel("FeedbackObj", canvas, false);
			Text text = Label("FeedbackText", popup, "");
			GameObject loading = Panel("Loading", canvas, false);
			Picture("Spinner", loading, Sprite("UI/loading"));
			Label("Text", loading, "Loading...");

			Add<Feedback>(canvas, f =>
			{
				f.FeedbackObj = popup;
				f.FeedbackText = text;
				f.Loading = loading;
			});
		}

		static GameObject FirstMenu(GameObject canvas)
		{
			GameObject menu = Panel("FirstMenu", canvas);
			Label("Title", menu, Application.productName);
			MenuButton("PlayAsGuest", menu, "Play as guest", ButtonAction.PlayAsGuest, "first");
			MenuButton("Login", menu, "Login", ButtonAction.ShowLogin, "first");
			MenuButton("CreateAccount", menu, "Create account", ButtonAction.CreateAccountFirstScene, "first");
			MenuButton("Recover", menu, "Forgot your password?", ButtonAction.Recover, "first");
			// These three buttons bypass ButtonAction: the first loads the single-player menu
			// scene by name, and the other two call SetScreen with 5 and 6. Each lambda reads
			// LoginInterface.instance at click time.
			Button("Singleplayer", menu, "Single player", () => Application.LoadLevel(SingleplayerMenuScene.Name));
			Button("SingleplayerProfile", menu, "Single player profile", () => LoginInterface.instance.SetScreen(5));
			Button("SingleplayerLeaderboard", menu, "Single player leaderboard", () => LoginInterface.instance.SetScreen(6));

			GameObject more = Panel("More", menu);
			MenuButton("MoreGames", more, "More games", ButtonAction.OpenMoreGames, "more");
			MenuButton("DeveloperGames", more, "Developer games", ButtonAction.OpenDeveloperGames, "more");
			MenuButton("PlayStoreDiana", more, "Play Store (1)", ButtonAction.OpenPlayStoreDiana, "more");
			MenuButton("PlayStoreTata", more, "Play Store (2)", ButtonAction.OpenPlayStoreTata, "more");
			MenuButton("Exit", menu, "Exit", ButtonAction.Exit, "first");
			return menu;
		}

		// Also the lobby's login screen (LobbyInterface screen 11), there named "LoginPanel" and hidden.
		public static GameObject LoginInterfacePanel(GameObject parent, out LoginInterface li, string name = "LoginInterface", bool active = true)
		{
			// Only the outer panel takes name and active. Children keep fixed names, so paths such
			// as PANEL/Main/LoginButton have the same shape in both uses.
			GameObject panel = Panel(name, parent, active);
			Text feedback = Label("Feedback", panel, LoginHelp);

			GameObject main = Panel("Main", panel);
			Label("Title", main, "Login");
			InputField username = Field("Username", main);
			InputField password = Field("Password", main);
			MenuButton("LoginButton", main, "Login", ButtonAction.Login, "login");
			MenuButton("ShowRegister", main, "Create account", ButtonAction.ShowRegister, "login");
			MenuButton("ShowRecover", main, "Forgot your password?", ButtonAction.Recover, "login");
			MenuButton("Back", main, "Back", ButtonAction.GoToFirstMenu, "login");

			// Register, Recover, KeepOrResetStats and LoadSave are created hidden, while Main uses
			// Panel's default.
			GameObject register = Panel("Register", panel, false);
			Label("Title", register, "Create account");
			InputField regUser = Field("RegisterUsername", register);
			InputField regPass = Field("RegisterPassword", register);
			InputField regConfirm = Field("RegisterPasswordConfirm", register);
			MenuButton("RegisterButton", register, "Register", ButtonAction.Register, "login");
			MenuButton("BackToLogin", register, "Back", ButtonAction.GoLoginMain, "login");

			GameObject recover = Panel("Recover", panel, false);
			Label("Title", recover, "Recover password");
			Label("Help", recover, RecoverHelp);
			InputField recUser = Field("RecoverUsername", recover);
			MenuButton("RecoverButton", recover, "Send", ButtonAction.DoRecover, "login");
			// A second object named BackToLogin also exists under Register. A bare "BackToLogin"
			// in Host.Resolve picks the one active copy, and is ambiguous when both are active or
			// both are hidden. "Recover/BackToLogin" always finds this one.
			MenuButton("BackToLogin", recover, "Back", ButtonAction.GoLoginMain, "login");

			GameObject keep = Panel("KeepOrResetStats", panel, false);
			Label("Text", keep, "This device holds progress of a guest. Keep it on your new account or reset it?");
			MenuButton("KeepStats", keep, "Keep", ButtonAction.KeepStats, "stats");
			MenuButton("ResetStats", keep, "Reset", ButtonAction.ResetStats, "stats");

			GameObject loadSave = Panel("LoadSave", panel, false);
			Label("Text", loadSave, "Load save");

			// The component is added after every child exists so its initializer can assign them
			// all.
			li = Add<LoginInterface>(panel, l =>
			{
				l.Feedback = feedback;
				l.Main = main;
				l.Register = register;
				l.Recover = recover;
				l.Username = username;
				l.Password = password;
				l.RegisterUsername = regUser;
				l.RegisterPassword = regPass;
				l.RegisterPasswordConfirm = regConfirm;
				l.RecoverUsername = recUser;
				l.keepOrResetStatsPanel = keep;
				l.loadSavePanel = loadSave;
			});
			return panel;
		}

		// The welcome panel after login or guest play, with the region buttons.
		static GameObject WelcomePanel(GameObject canvas)
		{
			GameObject panel = Panel("UserInfoAndRegionSelect", canvas);
			Text welcome = Label("Welcome", panel, "");
			Text username = Label("Username", panel, "");
			Text level = Label("Level", panel, "");
			Slider bar = Bar("Experience", panel, 0, 1, 0);
			Text exp = Label("Exp", panel, "");
			Text stats = Label("Statistics", panel, "");
			// The rank image starts without a sprite, so Host's show omits it until one is
			// assigned.
			Image rank = Picture("Rank", panel, null);

			Add<WelcomeWindowBehaviour>(panel, w =>
			{
				w.Welcome = welcome;
				w.Username = username;
				w.Level = level;
				w.experience = bar;
				w.exp = exp;
				w.Statistics = stats;
				w.Rank = rank;
			});

			GameObject regions = Panel("Regions", panel);
			Label("Title", regions, "Choose a region");
			MenuButton("USA", regions, "USA", ButtonAction.JoinRegionUS, "region");
			MenuButton("Europe", regions, "Europe", ButtonAction.JoinRegionEU, "region");
			MenuButton("Asia", regions, "Asia", ButtonAction.JoinRegionAS, "region");
			MenuButton("LogOut", panel, "Log out", ButtonAction.LogOut, "welcome");
			return panel;
		}

		// The single-player profile and leaderboard panels (shown over the menus, outside LoginInterface).
		static void SingleplayerPanels(GameObject canvas, LoginInterface li)
		{
			GameObject profile = Panel("ProfileSingleplayer", canvas, false);
			// The Stats label is created inside the initializer as a child of the profile panel
			// and stored in p.text in the same step.
			Add<SpProfile>(profile, p => p.text = Label("Stats", profile, ""));
			Button("SubmitScores", profile, "Submit scores to your account", () => LoginInterface.instance.SubmitScores());
			Button("Leaderboard", profile, "Leaderboard", () => LoginInterface.instance.SetScreen(6));
			// The lambda captures this panel, so Close only deactivates its own panel; the board's
			// Close below does the same for the board.
			Button("Close", profile, "Close", () => profile.SetActive(false));

			GameObject board = Panel("LeaderboardSp", canvas, false);
			Label("Title", board, "Single player leaderboard");
			GameObject content = Panel("Content", board);
			Add<LeaderboardSp>(board, l =>
			{
				// Each call builds a fresh slot prefab; rows are meant to go under Content, whose
				// transform is passed along.
				l.RankingSlot = SpRankingSlotPrefab();
				l.RankingScrollRectContent = content.transform;
			});
			Button("Close", board, "Close", () => board.SetActive(false));

			li.profileSingleplayerPanel = profile;
			li.leaderboardSpPanel = board;
		}

		/// <summary>
		/// The slot and its labels are built as a scene object and then handed to Prefab under
		/// "UI/SpRankingSlot". Whatever Prefab returns is returned.
		/// </summary>
		public static GameObject SpRankingSlotPrefab()
		{
			GameObject slot = Obj("SpRankingSlot");
			Add<SpRankingSlot>(slot, s =>
			{
				s.Rank = Label("Rank", slot, "");
				s.LevelAndUsername = Label("LevelAndUsername", slot, "");
				s.KillsZombie = Label("KillsZombie", slot, "");
				s.killsHuman = Label("KillsHuman", slot, "");
				s.Deaths = Label("Deaths", slot, "");
				s.RankSprite = Picture("RankSprite", slot, null);
			});
			return Prefab("UI/SpRankingSlot", slot);
		}

		// UI buttons bound to Link's Open… methods (the WebGL build's page links).
		static void Links(GameObject canvas)
		{
			GameObject links = Panel("Links", canvas);
			// Every button below is bound to a method of this one Link instance. BrowserLibrary
			// maps Link's "__Internal" imports to libopenwindow.so when that file sits beside the
			// program.
			Link link = Add<Link>(links);
			Button("Quanerio", links, "More games", link.OpenQuanerio);
			Button("IxvarexGames", links, "Ixvarex games", link.OpenIxvarexGames);
			Button("FacebookAndroid", links, "Facebook", link.OpenFacebookAndroid);
			Button("PixelWarfareZombie", links, "Zombie game", link.OpenPixelWarfareZombie);
			Button("AlbevexPlaystore", links, "Play Store", link.OpenAlbevexPlaystore);
			Button("HotShotPlaystore", links, "Hot Shot", link.OpenHotShotPlaystore);
			Button("MelnotoGamesPlaystore", links, "Melnoto Games", link.OpenMelnotoGamesPlaystore);
		}

		// The 3D link buttons of MainMenu: hover colours them, a click opens the page (or quits).
		static void MainMenuButtons()
		{
			// The root holds five boxes: four in a row at y 0, spaced 2 units apart, and Quit
			// centred below them.
			GameObject root = Obj("MainMenu");
			MainMenuButton(root, "Facebook", new Vector3(-3, 0, 0), "AndroidFacebook", false);
			MainMenuButton(root, "PlayStore", new Vector3(-1, 0, 0), "AndroidPlayStore", false);
			MainMenuButton(root, "Youtube", new Vector3(1, 0, 0), "AndroidYoutube", false);
			MainMenuButton(root, "Multiplayer", new Vector3(3, 0, 0), "AndroidMultiplayer", false);
			// Quit passes the same method name as the first box. Only isQuit true sets it apart in
			// what is built here.
			MainMenuButton(root, "Quit", new Vector3(0, -2, 0), "AndroidFacebook", true);
		}

		static void MainMenuButton(GameObject root, string name, Vector3 position, string method, bool isQuit)
		{
			// MainMenu is added before ClickCall so the ClickCall initializer can point its target
			// at that component. Each box gets a ClickCall naming the method to call on its
			// MainMenu.
			GameObject box = Box(name, root, position, new Vector3(1.5f, 0.5f, 0.2f));
			MainMenu menu = Add<MainMenu>(box, m => m.isQuit = isQuit);
			Add<ClickCall>(box, c => { c.target = menu; c.method = method; });
		}
	}
}
