/*
 * Runs account registration, login, password recovery, progress upload and leaderboard retrieval
 * by posting WWWForm requests to remote PHP scripts inside coroutines. Each public method only
 * starts a coroutine; the coroutine yields on the request, splits the reply text on ';', ' ' or
 * '|', and writes the values into the shared MyAccount and into PlayerPrefs. It then drives UI
 * singletons such as LoginInterface, LobbyInterface, UIHandler and LeaderboardSp. Level and
 * experience move between a single total and a level-plus-remainder pair, where going from level n
 * to n+1 costs GameResources.instance.baseExp * n. The flags isGoingSpStats, isGoingSpLeaderboard,
 * isSubmittingScore and justRegistered must be set before a login starts, because they decide what
 * happens after it succeeds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
/// Singleton reached through the static instance; the UI scripts call into it and it calls back
/// into them.
/// </summary>
public class Authentication : MonoBehaviour
{
	public List<string> possiblePlayerNames;
	/// <summary>
	/// Read by _Login after the keep-or-reset-stats panel closes. When true, the progress saved in
	/// PlayerPrefs is copied into MyAccount and pushed to the server. No method in this class sets
	/// it.
	/// </summary>
	[HideInInspector] public bool keepStats;
	
	/// <summary>
	/// Base address that the ranking coroutines join with a script name; every other request uses a
	/// full address written inline.
	/// </summary>
	public string NameServer = "http://auth.solvilia.com/mentol/";
	/// <summary>
	/// Set in Awake, so if several copies are created, the last one to wake wins.
	/// </summary>
	public static Authentication instance;
	/// <summary>
	/// Set by _Register just before it starts _Login, and cleared again inside _Login. It selects
	/// the fresh-account path there instead of merging experience.
	/// </summary>
	private bool justRegistered;
	
	// Player account information
	public Account MyAccount;
	
	// True if we are going into singleplayer stats or leaderboard in the menu
	public bool isGoingSpStats;
	public bool isGoingSpLeaderboard;
	
	// True if we are submitting our single player score from the game
	public bool isSubmittingScore;
	
	void Awake()
	{
		// Assigned first so any later code in the same frame can reach the singleton.
		instance = this;
		
		// Keeps the object and its MyAccount across scene loads, which the LOGIN scene check in
		// _Login relies on.
		DontDestroyOnLoad(gameObject);
		
		try
		{
			// Missing keys read as 0, so a first launch starts with zero single-player counters.
			// Any exception in this block is swallowed so Awake still finishes.
			MyAccount.KillZombieSp = PlayerPrefs.GetInt("KillZombie");
			MyAccount.KillSoldierSp = PlayerPrefs.GetInt("KillSoldier");
			MyAccount.TotalDeathSp = PlayerPrefs.GetInt("Deaths");
		}
		catch
		{
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		// Both panels start hidden.
		UIHandler.instance.LoginInterface.SetActive(false);
		UIHandler.instance.UserInfoAndRegionSelect.SetActive(false);
	}
	
	public void Register(string username, string password, string confirmPassword)
	{
		// Validation happens inside _Register, so calling this with empty input only changes the
		// feedback text.
		StartCoroutine(_Register(username, password, confirmPassword));
	}
	
	public void Login( string username, string password )
	{
		StartCoroutine(_Login(username, password));
	}
	
	public void Recover( string username )
	{
		StartCoroutine(_Recover(username));
	}
	
	/// <summary>
	/// Registered players upload through _PushProgress, which is started and not awaited. Guests
	/// only keep their progress in PlayerPrefs.
	/// </summary>
	public void PushProgress()
	{
		if (!MyAccount.IsGuest)
		{
			StartCoroutine(_PushProgress());
			
			// PhotonNetwork.room is null outside a room, and the null check short-circuits before
			// the GameMode property is read.
			if (PhotonNetwork.room != null && PhotonNetwork.room.customProperties["GameMode"].ToString() == "WaveZombies")
			{
				PlayerPrefs.SetInt("KillZombie", MyAccount.KillZombieSp);
			}
		}
		else
		{
			// get data from account singleton and push them to the local player prefs
			PlayerPrefs.SetInt("Level", MyAccount.level);
			// The cast drops any fractional experience.
			PlayerPrefs.SetInt("Experience", (int)MyAccount.experience);
			PlayerPrefs.SetInt("Kills", MyAccount.kills);
			PlayerPrefs.SetInt("Deaths", MyAccount.deaths);
			// The Old* keys receive the same values as the current totals, just as _PushProgress
			// writes them after an upload.
			PlayerPrefs.SetInt("OldKills", MyAccount.kills);
			PlayerPrefs.SetInt("OldDeaths", MyAccount.deaths);
			PlayerPrefs.SetInt("OldGamesPlayed", MyAccount.gamesPlayed);
			PlayerPrefs.SetInt("OldGamesWon", MyAccount.gamesWon);
			
			if (PhotonNetwork.room != null && PhotonNetwork.room.customProperties["GameMode"].ToString() == "WaveZombies")
			{
				PlayerPrefs.SetInt("KillZombie", MyAccount.KillZombieSp);
			}
		}
	}
	
	// type can be KDR, WLR, Sp, Sp1 or Sp2
	public void GetLeaderboard( string type )
	{
		// Fire-and-forget; results arrive later through FeedRanking or LeaderboardSp.Feed.
		StartCoroutine(_GetLeaderboard(type));
	}
	
	IEnumerator _GetLeaderboard(string type)
	{
		// Waits for the player's own progress upload so their entry in the returned list is
		// current.
		yield return StartCoroutine(_PushProgress());
		
		WWWForm form = new WWWForm();
		
		form.AddField("leaderboardID", type);
		WWW www = new WWW("http://www.ralvevik.com/database/allgames/GetLeaderboard.php", form);
		
		yield return www;
		
		Debug.Log(www.text);
		
		// A transport error or the missing-ID message ends the coroutine silently, and no panel is
		// fed.
		if (!string.IsNullOrEmpty(www.error) || www.text == "Error: The leaderboard ID you specified does not exist.")
		{
			yield break;
		}
		
		List<Account> accounts = new List<Account>();
		
		// Each entry must split on ';' into exactly five parts. Other entries are skipped but
		// still advance i, so PositionInRanking keeps the server's order.
		var splitData = www.text.Split(" ".ToCharArray()); // split into array with each index containing one player's entry
		var i = 0;
		
		if (type == "KDR")
		{
			while( i < splitData.Length - 1 ) // minus 1 because the split will always add an extra space in the end
			{
				if (splitData[i].Split(";".ToCharArray()).Length == 5)
				{
					Account account = new Account();
					
					var nameAndKDR = splitData[i].Split(";".ToCharArray());
					
					// Only the text before the first '@' is shown as the name.
					account.username = nameAndKDR[0].Split("@".ToCharArray())[0];
					account.kills = int.Parse(nameAndKDR[1]);
					account.deaths = int.Parse(nameAndKDR[2]);
					// KDR entries have baseExp removed before levelling; WLR entries use the raw
					// value.
					account.experience = int.Parse(nameAndKDR[3]) - GameResources.instance.baseExp;
					
					account.level = 0;
					
					// Starting at level 0, the first pass subtracts 0 and moves to level 1. With
					// baseExp 100 and 250 experience, the loop subtracts 100 (leaving 150, level
					// 2), then stops because 200 > 150. The result is level 2 with 150 left over.
					while (GameResources.instance.baseExp * account.level <= account.experience)
					{
						account.experience -= GameResources.instance.baseExp * account.level;
						account.level++;
					}
					
					// The rank is the entry's index plus one, counted among the raw split entries.
					account.PositionInRanking = i + 1;
					
					accounts.Add(account);
				}
				
				i++;
			}
			
			LobbyInterface.instance.FeedRanking(accounts.ToArray());
		}
		else if (type == "WLR")
		{
			while( i < splitData.Length - 1 )
			{
				if (splitData[i].Split(";".ToCharArray()).Length == 5)
				{
					Account account = new Account();
					
					var nameAndWLR = splitData[i].Split(";".ToCharArray());
					
					account.username = nameAndWLR[0].Split("@".ToCharArray())[0];
					account.gamesPlayed = int.Parse(nameAndWLR[1]);
					account.gamesWon = int.Parse(nameAndWLR[2]);
					// Unlike KDR, the total is levelled without subtracting baseExp.
					account.experience = int.Parse(nameAndWLR[3]);
					
					account.level = 0;
					
					while (GameResources.instance.baseExp * account.level <= account.experience)
					{
						account.experience -= GameResources.instance.baseExp * account.level;
						account.level++;
					}
					
					account.PositionInRanking = i + 1;
					
					accounts.Add(account);
				}
				
				i++;
			}
			
			LobbyInterface.instance.FeedRanking(accounts.ToArray());
		}
		else if (type == "Sp" )
		{
			while( i < splitData.Length - 1 )
			{
				if (splitData[i].Split(";".ToCharArray()).Length == 5)
				{
					Account account = new Account();
					
					var nameAndSpStats = splitData[i].Split(";".ToCharArray());
					
					account.username = nameAndSpStats[0].Split("@".ToCharArray())[0];
					// Fields 1 to 3 are zombie kills, soldier kills and deaths; no experience is
					// read from the reply in this branch.
					account.KillZombieSp = int.Parse(nameAndSpStats[1]);
					account.KillSoldierSp = int.Parse(nameAndSpStats[2]);
					account.TotalDeathSp = int.Parse(nameAndSpStats[3]);
					
					account.level = 0;
					
					while (GameResources.instance.baseExp * account.level <= account.experience)
					{
						account.experience -= GameResources.instance.baseExp * account.level;
						account.level++;
					}
					
					account.PositionInRanking = i + 1;
					
					accounts.Add(account);
				}
				
				i++;
			}
			
			LeaderboardSp.instance.Feed(accounts.ToArray()); // Feed into Single Player panel.
		}
		else if( type == "Sp1" )
		{
			// Parsed exactly like "Sp"; only the ID sent to the server differs.
			while( i < splitData.Length - 1 )
			{
				if (splitData[i].Split(";".ToCharArray()).Length == 5)
				{
					Account account = new Account();
					
					var nameAndSpStats = splitData[i].Split(";".ToCharArray());
					
					account.username = nameAndSpStats[0].Split("@".ToCharArray())[0];
					account.KillZombieSp = int.Parse(nameAndSpStats[1]);
					account.KillSoldierSp = int.Parse(nameAndSpStats[2]);
					account.TotalDeathSp = int.Parse(nameAndSpStats[3]);
					
					account.level = 0;
					
					while (GameResources.instance.baseExp * account.level <= account.experience)
					{
						account.experience -= GameResources.instance.baseExp * account.level;
						account.level++;
					}

					account.PositionInRanking = i + 1;

					accounts.Add(account);
				}
				
				i++;
			}
			
			LeaderboardSp.instance.Feed(accounts.ToArray()); // Feed into Single Player panel.
		}
		else if (type == "Sp2" )
		{
			// Same parsing as "Sp" and "Sp1", feeding the same single-player panel.
			while( i < splitData.Length - 1 )
			{
				if (splitData[i].Split(";".ToCharArray()).Length == 5)
				{
					Account account = new Account();
					
					var nameAndSpStats = splitData[i].Split(";".ToCharArray());
					
					account.username = nameAndSpStats[0].Split("@".ToCharArray())[0];
					account.KillZombieSp = int.Parse(nameAndSpStats[1]);
					account.KillSoldierSp = int.Parse(nameAndSpStats[2]);
					account.TotalDeathSp = int.Parse(nameAndSpStats[3]);
					
					account.level = 0;
					
					while (GameResources.instance.baseExp * account.level <= account.experience)
					{
						account.experience -= GameResources.instance.baseExp * account.level;
						account.level++;
					}
					
					account.PositionInRanking = i + 1;
					
					accounts.Add(account);
				}
				
				i++;
			}
			
			LeaderboardSp.instance.Feed(accounts.ToArray()); // Feed into Single Player panel.
		}
	}
	
	public void GetBestPlayers()
	{
		StartCoroutine(_GetBestPlayers());
	}
	
	public void GetWorstPlayers()
	{
		StartCoroutine(_GetWorstPlayers());
	}
	
	public static bool IsValidEmail(string email)
	{
    	string expression = @"^[^@\s]+@[^@\s]+\.[^@\s]+$";

    	// Regex.IsMatch throws on null input; _Register tests IsNullOrEmpty before calling this.
    	if (Regex.IsMatch(email, expression))
    		return true;

    	return false;
	}

	IEnumerator _Register( string username, string password, string confirmPassword )
	{
		// The checks run in order and only the first failure is shown. A null username never
		// reaches IsValidEmail.
		if (string.IsNullOrEmpty(username) || !IsValidEmail(username))
		{
			LoginInterface.instance.Feedback.color = Color.red;
			LoginInterface.instance.Feedback.text = "Invalid email.\nPlease enter a valid email.";
		}
		else if (string.IsNullOrEmpty(password))
		{
			LoginInterface.instance.Feedback.color = Color.red;
			LoginInterface.instance.Feedback.text = "Invalid Password.";
		}
		else if (string.IsNullOrEmpty(confirmPassword))
		{
			LoginInterface.instance.Feedback.color = Color.red;
			LoginInterface.instance.Feedback.text = "Invalid Password Confirmation.";
		}
		else if (password == confirmPassword)
		{
			WWWForm form = new WWWForm();

			form.AddField("email", username);
			// The email is sent as both the email and the username.
			form.AddField("username", username);
			form.AddField("password", password);

			WWW www = new WWW("http://www.ralvevik.com/database/allgames/Register.php", form);

			yield return www;

			Debug.Log(www.text);

			if (!string.IsNullOrEmpty(www.error))
			{
				LoginInterface.instance.Feedback.color = Color.red;
				LoginInterface.instance.Feedback.text = "Error:\n" + www.error;
				yield break;
			}

			// Any reply without "Success" is reported as an existing account, whatever the server
			// actually said.
			if (www.text.Contains("Success"))
			{				
				LoginInterface.instance.Feedback.color = Color.cyan;
				LoginInterface.instance.Feedback.text = "Account created!\nLogging in automatically...";

				// The one-second pause keeps the message visible. The flag is set just before the
				// login starts, because _Login reads it.
				yield return new WaitForSeconds(1.0f);
				justRegistered = true;

				// Started as a separate coroutine; this coroutine ends right after.
				StartCoroutine(_Login(username, password));
			}
			else
			{
				LoginInterface.instance.Feedback.color = Color.red;
				LoginInterface.instance.Feedback.text = "That account already exists.";
			}
		}
		else
		{
			LoginInterface.instance.Feedback.color = Color.red;
			LoginInterface.instance.Feedback.text = "Passwords doesn't match!";
		}
	}
	
	IEnumerator _Login( string username, string password )
	{
		// The text is shown at once and replaced by an error if either field is empty.
		LoginInterface.instance.Feedback.color = Color.white;
		LoginInterface.instance.Feedback.text = "Authenticating...";
		
		if (string.IsNullOrEmpty(username))
		{
			LoginInterface.instance.Feedback.color = Color.red;
			LoginInterface.instance.Feedback.text = "Invalid Username.";
			
			yield break;
		}
		
		if (string.IsNullOrEmpty(password))
		{
			LoginInterface.instance.Feedback.color = Color.red;
			LoginInterface.instance.Feedback.text = "Invalid Password";
			
			yield break;
		}

		WWWForm form = new WWWForm();
		
		form.AddField("email", username);
		form.AddField("password", password);

		WWW www = new WWW("http://www.ralvevik.com/database/allgames/Login.php", form);
		
		yield return www;

		if (!string.IsNullOrEmpty(www.error))
		{
			LoginInterface.instance.Feedback.color = Color.red;
			LoginInterface.instance.Feedback.text = "Error:\n" + www.error;
			
			yield break;
		}
		
		// Success is recognised by this substring; any other reply counts as wrong credentials.
		if (www.text.Contains("Username is valid;Password is valid;"))
		{
			// A saved username that differs from the last login means the local progress belongs
			// to another account, so the progress keys are reset.
			if (PlayerPrefs.HasKey("username"))
			{
				if (PlayerPrefs.GetString("LastLoggedInName") != username)
				{
					PlayerPrefs.SetInt("Level", 1);
					PlayerPrefs.SetInt("Experience", 0);
					PlayerPrefs.SetInt("Kills", 0);
					PlayerPrefs.SetInt("Deaths", 0);
					PlayerPrefs.SetInt("OldKills", 0);
					PlayerPrefs.SetInt("OldDeaths", 0);
					PlayerPrefs.SetInt("OldGamesPlayed", 0);
	                PlayerPrefs.SetInt("OldGamesWon", 0);
				}
			}

			//EXP
			LoginInterface.instance.Feedback.color = Color.white;
			LoginInterface.instance.Feedback.text = "Success!";
			
			// When the remembered name also differs, MyAccount itself is replaced by a new Account
			// along with the prefs reset.
			if (PlayerPrefs.GetString("RememberedUsername") != username)
			{
				if (PlayerPrefs.HasKey("LastLoggedInName"))
				{
					if (!string.IsNullOrEmpty(PlayerPrefs.GetString("LastLoggedInName")))
					{
						if (PlayerPrefs.GetString("LastLoggedInName") != username)
						{
							Authentication.instance.MyAccount = new Account();
							
							PlayerPrefs.SetInt("Level", 1);
							PlayerPrefs.SetInt("Experience", 0);
							PlayerPrefs.SetInt("Kills", 0);
							PlayerPrefs.SetInt("Deaths", 0);
							PlayerPrefs.SetInt("OldKills", 0);
							PlayerPrefs.SetInt("OldDeaths", 0);
							PlayerPrefs.SetInt("OldGamesPlayed", 0);
							PlayerPrefs.SetInt("OldGamesWon", 0);
						}
					}
				}
			}

			yield return new WaitForSeconds(0.2f);
			
			// During score submission the login screen is not meant to show progress text, so this
			// message is skipped.
			if (!isSubmittingScore)
			{
				LoginInterface.instance.Feedback.text = "Gathering User Data";
			}
			
			MyAccount.username = username;
			
			WWWForm statsForm = new WWWForm();
			
			// Every counter is sent as 0, and the reply is parsed into MyAccount by
			// AccountUtility.ParseAccountData.
			statsForm.AddField("email", username);
			statsForm.AddField("gamesPlayed", 0);
			statsForm.AddField("gamesWon", 0);
			statsForm.AddField("timesDestroyed", 0);
			statsForm.AddField("shotsFired", 0);
			statsForm.AddField("bombsDropped", 0);
			statsForm.AddField("planesDestroyed", 0);
			statsForm.AddField("carriersDestroyed", 0);
			statsForm.AddField("bombsHit", 0);

			WWW statsRequest = new WWW("http://www.ralvevik.com/database/allgames/PostStatistics.php", statsForm);
			
			yield return statsRequest;
			
			AccountUtility.ParseAccountData(MyAccount, statsRequest.text);

			PlayerPrefs.SetString("username", MyAccount.username);
			PlayerPrefs.SetString("GuestName", username.Split("@".ToCharArray())[0]);
			PlayerPrefs.SetString("password", password);

			WWWForm expForm = new WWWForm();

			expForm.AddField("email", MyAccount.username);
			
			WWW expRequest = new WWW("http://www.ralvevik.com/database/allgames/GetExp.php", expForm);

			yield return expRequest;

			// Field 1 of the reply is taken as the server's total experience.
			var expValues = expRequest.text.Split(";".ToCharArray());
			var serverExp = AccountUtility.ReadInt(expValues, 1);

			// Rebuilds a local total from level and remainder, then keeps whichever total is
			// larger; ties go to the local value. With baseExp 100, level 3 and 50 experience, the
			// local total is 100 + 200 + 50 = 350. Levelling 350 from level 1 subtracts 100, then
			// 200, and gives level 3 with 50 left.
			if (!justRegistered)
			{
				float localExp = 0; // this is the total value of exp gathered before, needs to convert to new system.
				
				for (int i = 1; i < MyAccount.level; i++)
				{
					localExp += GameResources.instance.baseExp * i;
				}
				
				localExp += Authentication.instance.MyAccount.experience;
				
				var level = 1;
				var exp = 0f;

				if (serverExp > localExp) // Check which exp is higher
				{
					exp = serverExp;

					while (GameResources.instance.baseExp * level <= exp)
					{
						exp -= GameResources.instance.baseExp * level; // if we have enough exp to level up then we reduce the exp down by the amount needed and add a level
						level++;
					}
					
					MyAccount.level = level; // return the found level into my account
					MyAccount.experience = exp; // return the found experience into my account
				}
				else
				{
					exp = localExp;
					
					while (GameResources.instance.baseExp * level <= exp)
					{
						exp -= GameResources.instance.baseExp * level; // if we have enough exp to level up then we reduce the exp down by the amount needed and add a level
						level++;
					}
					
					MyAccount.level = level; // return the found level into my account
					MyAccount.experience = exp; // return the found experience into my account
				}
			}
			else
			{
				// A new account starts at level 1 and skips the merge.
				MyAccount.level = 1;
			}

			WWWForm spStatsForm = new WWWForm();
			
			spStatsForm.AddField("email", MyAccount.username);
			
			// Posted with only the email, so the reply is read for the current single-player
			// counters in fields 1 to 3.
			WWW spStatsRequest = new WWW("http://www.ralvevik.com/database/allgames/SetSpStats.php", spStatsForm);
			
			yield return spStatsRequest;

			var spStatsValues = spStatsRequest.text.Split(";".ToCharArray());
			var zombieKill = AccountUtility.ReadInt(spStatsValues, 1);
			var soldierKill = AccountUtility.ReadInt(spStatsValues, 2);
			var deathCount = AccountUtility.ReadInt(spStatsValues, 3);


			// Each counter takes the server value only when that value is larger than the one it
			// is compared with.
			if (zombieKill > MyAccount.KillZombieSp)
			{
				MyAccount.KillZombieSp = zombieKill;
			}

			if (soldierKill > PlayerPrefs.GetInt("KillSoldier"))
			{
				MyAccount.KillSoldierSp = soldierKill;
			}

			if (deathCount > MyAccount.TotalDeathSp)
			{
				MyAccount.TotalDeathSp = deathCount;
			}

			yield return new WaitForSeconds(0.2f);

			if (justRegistered)
			{
				// All four keys at 0 means no earlier guest progress on this device, so the
				// account simply starts at level 1.
				if (PlayerPrefs.GetInt("Level") == 0 && PlayerPrefs.GetInt("Experience") == 0 && PlayerPrefs.GetInt("Kills") == 0 && PlayerPrefs.GetInt("Deaths") == 0)
				{
					MyAccount.level = 1;
					PlayerPrefs.SetInt("Level", MyAccount.level);
				}
				else
				{
					// Screen 3 holds the keep-or-reset choice; the loop checks once per frame
					// until that panel is hidden.
					LoginInterface.instance.SetScreen(3);
					LoginInterface.instance.Feedback.text = string.Empty;

					// If we have any progress under this username, we have to keep it
					while (LoginInterface.instance.keepOrResetStatsPanel.activeInHierarchy)
					{
						yield return new WaitForEndOfFrame();
					}
					
					if (keepStats)
					{
						Account acc = Authentication.instance.MyAccount;
						
						acc.level = PlayerPrefs.GetInt("Level");
						acc.experience = PlayerPrefs.GetInt("Experience");
						acc.kills = PlayerPrefs.GetInt("Kills");
						acc.deaths = PlayerPrefs.GetInt("Deaths");
						
						// Sends the kept guest progress to the new account through the normal
						// upload path.
						PushProgress();
					}
				}
				
				justRegistered = false;
			}

			// Later logins compare against these keys to decide whether to reset local progress.
			PlayerPrefs.SetString("RememberedUsername", username);
			PlayerPrefs.SetString("LastLoggedInName", username);
			PlayerPrefs.SetString("RememberedPassword", password);

			// On the LOGIN scene with no flag set, the welcome window is shown. Otherwise the
			// flags are checked in this order, and each one is cleared after it is handled.
			if (Application.loadedLevelName == "LOGIN" && !isGoingSpStats && !isGoingSpLeaderboard && !isSubmittingScore)
			{
				UIHandler.instance.LoginInterface.SetActive(false);
				UIHandler.instance.UserInfoAndRegionSelect.SetActive(true);
				
				// The display name is the text before '@'.
				WelcomeWindowBehaviour.instance.SetUserInfo(MyAccount.username.Split("@".ToCharArray())[0], MyAccount.experience, MyAccount.level);
			}
			else
			{
				if (isGoingSpStats)
				{
					UIHandler.instance.LoginInterface.SetActive(false);
					LoginInterface.instance.profileSingleplayerPanel.SetActive(true);
					
					isGoingSpStats = false;
				}
				else if (isGoingSpLeaderboard)
				{
					UIHandler.instance.LoginInterface.SetActive(false);
					LoginInterface.instance.profileSingleplayerPanel.SetActive(false);
					LoginInterface.instance.leaderboardSpPanel.SetActive(true);

					// Uploads the single-player counters first, then requests the "Sp" board. That
					// request itself pushes multiplayer progress before it loads.
					WWWForm scoreForm = new WWWForm();
					
					scoreForm.AddField("email", Authentication.instance.MyAccount.username);
					scoreForm.AddField("KillZombie", Authentication.instance.MyAccount.KillZombieSp);
					scoreForm.AddField("KillSoldier", Authentication.instance.MyAccount.KillSoldierSp);
					scoreForm.AddField("TotalDeath", Authentication.instance.MyAccount.TotalDeathSp);
					
					WWW scoreRequest = new WWW("http://www.ralvevik.com/database/allgames/SetSpStats.php", scoreForm);
					
					yield return scoreRequest;
					
					Debug.Log(scoreRequest.text);
					
					GetLeaderboard("Sp");
					
					isGoingSpLeaderboard = false;
				}
				else if (isSubmittingScore)
				{
					// Same upload as the leaderboard path, but it ends on the single-player
					// profile panel instead.
					WWWForm scoreForm = new WWWForm();
					
					scoreForm.AddField("email", Authentication.instance.MyAccount.username);
					scoreForm.AddField("KillZombie", Authentication.instance.MyAccount.KillZombieSp);
					scoreForm.AddField("KillSoldier", Authentication.instance.MyAccount.KillSoldierSp);
					scoreForm.AddField("TotalDeath", Authentication.instance.MyAccount.TotalDeathSp);
					
					WWW scoreRequest = new WWW("http://www.ralvevik.com/database/allgames/SetSpStats.php", scoreForm);
					
					yield return scoreRequest;

					LoginInterface.instance.gameObject.SetActive(false);
					LoginInterface.instance.profileSingleplayerPanel.SetActive(true);
					
					isSubmittingScore = false;
				}
				else
				{
					// The first choice of screen is followed at once by a second SetScreen call,
					// so the lobby ends on screen 11 for guests and 2 for others. What the first
					// branch adds is hiding the login object.
					if(PlayerPrefs.GetInt("PromptLogin") == 1)
					{
						LoginInterface.instance.gameObject.SetActive(false);
						LobbyInterface.instance.SetScreen(1);
					}
					else
					{
						LobbyInterface.instance.SetScreen(2);
					}

					// Later logins take the first branch.
					PlayerPrefs.SetInt("PromptLogin", 1);
				
					if(Authentication.instance.MyAccount.IsGuest)
					{
						LobbyInterface.instance.SetScreen(11);
					}
					else
					{
						LobbyInterface.instance.SetScreen(2);						
					}
				}
			}
		}
		else
		{
			LoginInterface.instance.Feedback.color = Color.red;
			LoginInterface.instance.Feedback.text = "Incorrect Credentials";
		}
	}

	/// <summary>
	/// Any reply without a transport error shows the success message; the reply text is not
	/// inspected.
	/// </summary>
	IEnumerator _Recover( string username )
	{
		WWWForm form = new WWWForm();

		form.AddField("email", username);

		WWW www = new WWW("http://www.ralvevik.com/database/allgames/Recover.php", form);

		yield return www;

		if (!string.IsNullOrEmpty(www.error))
		{
			LoginInterface.instance.Feedback.color = Color.red;
			LoginInterface.instance.Feedback.text = "Error:\n" + www.error;
			yield break;
		}

		LoginInterface.instance.Feedback.color = Color.green;
		LoginInterface.instance.Feedback.text = "We have sent you a recovery email please check your inbox/spam folders.";
	}
	
	// Increments the server progress with the progress made by the player
	IEnumerator _PushProgress()
	{
		// Get players current progress and local placement
		WWWForm form = new WWWForm();
		
		// The first post sends zeros and parses the reply into MyAccount before the second post
		// reads MyAccount's counters.
		form.AddField("email", MyAccount.username);
		form.AddField("gamesPlayed", 0);
		form.AddField("gamesWon", 0);
		form.AddField("timesDestroyed", 0);
		form.AddField("shotsFired", 0);
		form.AddField("bombsDropped", 0);
		form.AddField("planesDestroyed", 0);
		form.AddField("carriersDestroyed", 0);
		form.AddField("bombsHit", 0);

		WWW www = new WWW("http://www.ralvevik.com/database/allgames/PostStatistics.php", form);
		
		yield return www;
		
		AccountUtility.ParseAccountData(MyAccount, www.text);
		
		// By the reads below, field 1 holds games played, field 2 kills, field 3 games won and
		// field 6 deaths.
		var data = www.text.Split(";".ToCharArray());
		
		var deathDif = AccountUtility.ReadInt(data, 6) - MyAccount.deaths;
		var winDif = AccountUtility.ReadInt(data, 3) - MyAccount.gamesWon;
		var gamesDif = AccountUtility.ReadInt(data, 1) - MyAccount.gamesPlayed;
		var killDif = AccountUtility.ReadInt(data, 2) - MyAccount.kills;

		// Sends MyAccount's totals, with deaths in timesDestroyed and kills in planesDestroyed.
		// The matching Old* prefs are written alongside each value.
		WWWForm statsForm = new WWWForm();
		
		statsForm.AddField("email", MyAccount.username);
		statsForm.AddField("gamesPlayed", MyAccount.gamesPlayed);
		PlayerPrefs.SetInt("OldGamesPlayed", MyAccount.gamesPlayed);
		statsForm.AddField("gamesWon", MyAccount.gamesWon);
		PlayerPrefs.SetInt("OldGamesWon", MyAccount.gamesWon);
		statsForm.AddField("timesDestroyed", MyAccount.deaths);
		PlayerPrefs.SetInt("OldDeaths", MyAccount.deaths);
		statsForm.AddField("shotsFired", 0);
		statsForm.AddField("bombsDropped", 0);
		statsForm.AddField("planesDestroyed", MyAccount.kills);
		PlayerPrefs.SetInt("OldKills", MyAccount.kills);
		statsForm.AddField("carriersDestroyed", 0);
		statsForm.AddField("bombsHit", 0);
		
		// Started here but awaited only after the experience request, so both requests run at the
		// same time.
		WWW statsRequest = new WWW("http://www.ralvevik.com/database/allgames/PostStatistics.php", statsForm);
		
		WWWForm expForm = new WWWForm();
		expForm.AddField("email", MyAccount.username);
		
		float dbExp = 0; // this is the total value of exp gathered before, needs to convert to new system.
		
		// Rebuilds the total from level and remainder, as _Login does. With baseExp 100, level 2
		// and 30 experience, the total sent is 130.
		for (int i = 1; i < MyAccount.level; i++)
		{
			dbExp += GameResources.instance.baseExp * i;
		}
		
		dbExp += Authentication.instance.MyAccount.experience;
		expForm.AddField("experience", dbExp.ToString());
		// OldExp stores only the remainder within the current level, not the total that was sent.
		PlayerPrefs.SetInt("OldExp", (int)Authentication.instance.MyAccount.experience);

		WWW expRequest = new WWW("http://www.ralvevik.com/database/allgames/IncrementExperiencePoints.php", expForm);

		// Both requests are already running, so the order of these yields only sets when the
		// coroutine resumes.
		yield return expRequest;
		
		yield return statsRequest;
		
		// The local copy is written after both uploads have finished.
		PlayerPrefs.SetInt("Level", MyAccount.level);
		PlayerPrefs.SetInt("Experience", (int)MyAccount.experience);
		PlayerPrefs.SetInt("Kills", MyAccount.kills);
		PlayerPrefs.SetInt("Deaths", MyAccount.deaths);
	}
	
	public IEnumerator _GetPositionInRanking()
	{
		// Guests have no server account, so the coroutine stops at once.
		if (MyAccount.IsGuest)
		{
			yield break; // Can't get ranking
		}

		WWWForm form = new WWWForm();
		
		form.AddField("username", MyAccount.username);
		
		WWW www = new WWW(NameServer + "getposition.php", form);
		
		yield return www;
		
		if (!string.IsNullOrEmpty(www.error))
		{
			yield break;
		}

		// int.Parse throws a FormatException on a reply that is not a plain integer.
		MyAccount.PositionInRanking = int.Parse(www.text);
	}
	
	public IEnumerator _GetBestPlayers()
	{
		WWW www = new WWW(NameServer + "getbest.php");
		
		yield return www;
		
		if (!string.IsNullOrEmpty(www.error))
		{
			yield break;
		}
		
		// Entries are separated by '|'. The loop stops one short of the end because the text after
		// the last separator is not an entry. An empty reply splits into one element, so no
		// entries are parsed and an empty array is fed.
		var datas = www.text.Split('|');
		
		var accounts = new List<Account>();
		
		for (int i = 0; i < datas.Length - 1; i++)
		{
			var data = datas[i];
			
			var acc = new Account();
			
			// AccountUtility.ParseRankingData fills the new Account from one entry.
			AccountUtility.ParseRankingData(acc, data);

			accounts.Add(acc);
		}
		
		LobbyInterface.instance.FeedRanking(accounts.ToArray());
	}
	
	public IEnumerator _GetWorstPlayers()
	{
		WWW www = new WWW(NameServer + "getworst.php");
		
		yield return www;
		
		if (!string.IsNullOrEmpty(www.error))
		{
			yield break;
		}
		
		// Parsed and fed exactly like _GetBestPlayers; only the script name differs.
		var datas = www.text.Split('|');
		
		var accounts = new List<Account>();
		
		for (int i = 0; i < datas.Length - 1; i++)
		{
			var data = datas[i];
			
			var acc = new Account();
			
			AccountUtility.ParseRankingData(acc, data);

			accounts.Add(acc);
		}
		
		LobbyInterface.instance.FeedRanking(accounts.ToArray());
	}
}
