// Accounts: register, login, recover, guest progress, the progress push and the single-player stats,
// played through Play's LOGIN scene against the web backend stand-in; then the replies' parsing rules.
using System;
using System.Linq;
using Play;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace DalvoMex.Tests
{
	public class AccountTests
	{
		/// <summary>
		/// Post appends a script file name to this base, e.g. Register.php; the request goes
		/// through whatever proxy http_proxy names when it starts, which is how BackendDown can cut
		/// it off.
		/// </summary>
		const string BackendUrl = "http://www.ralvevik.com/database/allgames/";
		/// <summary>
		/// Path prefixes for the login panel and the welcome panel; the helpers append child names
		/// such as "Feedback" or "Main/Username".
		/// </summary>
		const string Login = "Canvas/LoginInterface/";
		const string Welcome = "Canvas/UserInfoAndRegionSelect/";

		// ---- helpers ----

		static string Run(string command) => TestHost.Run(command);
		static string Text(string path) => Host.Find(path).GetComponent<Text>().text;
		/// <summary>
		/// A path that finds nothing counts as inactive, so waits on panels not yet built keep
		/// polling instead of throwing.
		/// </summary>
		static bool Active(string path) { GameObject go = Host.Find(path); return go != null && go.activeInHierarchy; }
		/// <summary>
		/// The login panel's message line, read after each click to see which check stopped the
		/// request.
		/// </summary>
		static string Feedback => Text(Login + "Feedback");
		static Account Me => Authentication.instance.MyAccount;
		/// <summary>
		/// "p" plus the first 10 hex digits of a new GUID, so each test works on an account no
		/// earlier run has registered.
		/// </summary>
		static string NewEmail() => "p" + Guid.NewGuid().ToString("N").Substring(0, 10) + "@example.com";
		static string Name(string email) => email.Split('@')[0];

		/// <summary>A game at the LOGIN scene; device() sets what the device already holds (before LOGIN loads).</summary>
		static void Start(string prefs = null, Action device = null)
		{
			TestHost.AccountServer();
			TestHost.Boot(prefs);
			device?.Invoke();
			// Boot may stop short of LOGIN; clicking AgreeButton then moves on, and a game already
			// at LOGIN gets no click.
			if (Run("scene") != "LOGIN")
				Run("click AgreeButton");
		}

		/// <summary>A request to the backend as the game sends it (form fields in pairs): an account made or read back.</summary>
		static string Post(string file, params string[] fields)
		{
			TestHost.AccountServer();
			WWWForm form = new WWWForm();
			// Fields go in name/value pairs, so an odd count throws when fields[i + 1] is read.
			for (int i = 0; i < fields.Length; i += 2)
				form.AddField(fields[i], fields[i + 1]);
			WWW www = new WWW(BackendUrl + file, form);
			System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
			// Blocks the test thread; this works because WWW finishes on a thread-pool
			// continuation (ConfigureAwait(false)) and sets isDone there, not on a game frame. Ten
			// seconds without a reply fails the test.
			while (!www.isDone)
			{
				Assert.True(sw.Elapsed.TotalSeconds < 10, "no reply from " + file);
				System.Threading.Thread.Sleep(1);
			}
			// Any transport error or non-success status fails the test with its message; only the
			// body text is returned.
			Assert.True(string.IsNullOrEmpty(www.error), www.error);
			return www.text;
		}

		static string MakeAccount(string password)
		{
			string email = NewEmail();
			// The email is sent as both email and username; the backend answers "Success" only for
			// a new account.
			Assert.Equal("Success", Post("Register.php", "email", email, "username", email, "password", password));
			return email;
		}

		/// <summary>
		/// Fields by index as the tests use them: 1 games played, 2 kills, 3 games won, 6 deaths.
		/// </summary>
		static string[] Stats(string email) => Post("PostStatistics.php", "email", email).Split(';');

		static void Register(string email, string password, string confirm)
		{
			Run("type " + Login + "Register/RegisterUsername " + email);
			Run("type " + Login + "Register/RegisterPassword " + password);
			Run("type " + Login + "Register/RegisterPasswordConfirm " + confirm);
			// The game checks the three fields only on this click, so each call is one attempt.
			Run("click " + Login + "Register/RegisterButton");
		}

		static void LogIn(string email, string password)
		{
			Run("type " + Login + "Main/Username " + email);
			Run("type " + Login + "Main/Password " + password);
			Run("click " + Login + "Main/LoginButton");
		}

		/// <summary>Waits for the welcome panel with the statistics that follow getposition.</summary>
		static void WaitForWelcome()
		{
			// The statistics text fills in last, so a non-empty value means the welcome data has
			// arrived, not just the panel.
			TestHost.WaitUntil(() => Active("Canvas/UserInfoAndRegionSelect") && Text(Welcome + "Statistics") != "", "the welcome panel");
		}

		/// <summary>Requests the game starts from now on find no backend (the proxy's port is closed), until the returned action.</summary>
		static Action BackendDown()
		{
			// WWW reads http_proxy when each request starts and keeps one client per proxy value,
			// so requests begun after this go to port 1 on localhost and fail to connect, while
			// ones already under way finish. The returned action puts back the old value; a null
			// old value removes the variable again.
			string proxy = Environment.GetEnvironmentVariable("http_proxy");
			Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:1");
			return () => Environment.SetEnvironmentVariable("http_proxy", proxy);
		}

		/// <summary>
		/// Arguments come in another order than the lines shown: Statistics(4, 2, 1, 2, 2) gives
		/// "Rank: #2\nKills: 4\nDeaths: 2\nGames won: 1\nGames lost: 2".
		/// </summary>
		static string Statistics(int kills, int deaths, int won, int lost, int rank) =>
			"Rank: #" + rank + "\nKills: " + kills + "\nDeaths: " + deaths + "\nGames won: " + won + "\nGames lost: " + lost;

		// ---- the jobs ----

		[Fact]
		public void RegisterRefusesBadFieldsThenCreatesTheAccountAndLogsIn()
		{
			string email = NewEmail();
			Start();
			Run("click FirstMenu/CreateAccount");
			Register("not-an-email", "pw", "pw");
			// Each bad field is reported at once, with no wait, so these checks run before any
			// request is sent.
			Assert.Equal("Invalid email.\nPlease enter a valid email.", Feedback);
			Register(email, "", "pw");
			Assert.Equal("Invalid Password.", Feedback);
			Register(email, "pw", "");
			Assert.Equal("Invalid Password Confirmation.", Feedback);
			Register(email, "pw", "other");
			Assert.Equal("Passwords doesn't match!", Feedback);

			Register(email, "pw", "pw");
			// Creation needs the backend's reply, so it and the welcome are awaited.
			TestHost.WaitUntil(() => Feedback.StartsWith("Account created!"), "the account");
			WaitForWelcome();
			Assert.Equal("Welcome back, " + Name(email) + "!", Text(Welcome + "Welcome"));
			// A new account starts at level 1.
			Assert.Equal("1", Text(Welcome + "Level"));

			// A fresh boot with the same email: the game's checks pass and the backend refuses the
			// duplicate.
			Start();
			Run("click FirstMenu/CreateAccount");
			Register(email, "pw2", "pw2");
			TestHost.WaitUntil(() => Feedback == "That account already exists.", "the refusal");
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void RegisteringWithGuestProgressAsksToKeepOrResetIt(bool keep)
		{
			string email = NewEmail();
			// The device already holds guest progress: level 3, 40 experience, 5 kills, 2 deaths.
			Start(null, () => { PlayerPrefs.SetInt("Level", 3); PlayerPrefs.SetInt("Experience", 40); PlayerPrefs.SetInt("Kills", 5); PlayerPrefs.SetInt("Deaths", 2); });
			Run("click FirstMenu/CreateAccount");
			Register(email, "pw", "pw");
			TestHost.WaitUntil(() => Active(Login + "KeepOrResetStats"), "the keep or reset panel");
			Run("click KeepOrResetStats/" + (keep ? "KeepStats" : "ResetStats"));
			WaitForWelcome();

			Assert.Equal(keep ? "3" : "1", Text(Welcome + "Level"));
			Assert.Equal(keep ? 40 : 0, TestHost.Find<Slider>(Welcome + "Experience").value);
			// Games lost comes out as games played minus games won, 0 here since no game was
			// played; in both cases the expected rank equals the level.
			Assert.Equal(keep ? Statistics(5, 2, 0, 0, 3) : Statistics(0, 0, 0, 0, 1), Text(Welcome + "Statistics"));
			// The server keeps experience as one total: 100 to leave level 1 and 200 to leave
			// level 2, plus 40, gives 340. Kept progress reaches the server after the welcome, so
			// it is awaited; a reset account is checked at once.
			if (keep)
				TestHost.WaitUntil(() => Stats(email)[2] == "5" && Stats(email)[6] == "2" && Post("GetExp.php", "email", email) == "x;340", "the kept progress on the server");
			else
				Assert.Equal("0", Stats(email)[2]);
		}

		[Fact]
		public void LoginRefusesBadCredentialsThenWelcomesAndRemembersTheFields()
		{
			string email = MakeAccount("secret");
			// One prefs store for both boots, so the second sees what the first login saved.
			string prefs = TestHost.NewPrefs();
			// The device holds another account's progress, which a refused login leaves alone.
			Start(prefs, () => { PlayerPrefs.SetString("username", "old@example.com"); PlayerPrefs.SetString("LastLoggedInName", "old@example.com"); PlayerPrefs.SetInt("Level", 5); });
			Run("click FirstMenu/Login");
			LogIn("", "secret");
			Assert.Equal("Invalid Username.", Feedback);
			LogIn(email, "");
			Assert.Equal("Invalid Password", Feedback);
			LogIn(email, "wrong");
			// The fields pass the game's checks, so the request goes out and the answer comes
			// later.
			Assert.Equal("Authenticating...", Feedback);
			TestHost.WaitUntil(() => Feedback == "Incorrect Credentials", "the refusal");
			// The refused login left the device's level 5 in place.
			Assert.Equal(5, PlayerPrefs.GetInt("Level"));

			LogIn(email, "secret");
			WaitForWelcome();
			Assert.Equal(Name(email), Text(Welcome + "Username"));
			// A new account: 0 of the 100 experience level 1 needs.
			Assert.Equal("Exp 0 of 100", "Exp " + TestHost.Find<Slider>(Welcome + "Experience").value + " of " + TestHost.Find<Slider>(Welcome + "Experience").maxValue);
			Assert.Equal("icons/1", TestHost.Find<Image>(Welcome + "Rank").sprite.name);
			Assert.Equal(Statistics(0, 0, 0, 0, 1), Text(Welcome + "Statistics"));
			Assert.True(Me.PositionInRanking > 0);

			// Same prefs: the login fields come back filled from the last successful login.
			Start(prefs);
			Run("click FirstMenu/Login");
			Assert.Equal(email, TestHost.Find<InputField>(Login + "Main/Username").text);
			Assert.Equal("secret", TestHost.Find<InputField>(Login + "Main/Password").text);

			// The backend goes away while the user data is gathered: the login still ends at the welcome panel.
			Run("click " + Login + "Main/LoginButton");
			TestHost.WaitUntil(() => Feedback == "Gathering User Data", "the user data");
			// The closed port affects only requests started after this; finally restores the proxy
			// even when the wait fails, so later tests still reach the backend.
			Action backendBack = BackendDown();
			try { TestHost.WaitUntil(() => Active("Canvas/UserInfoAndRegionSelect"), "the welcome panel"); }
			finally { backendBack(); }
			Assert.Equal(Name(email), Text(Welcome + "Username"));
		}

		[Fact]
		public void RecoverSendsTheRecoveryMail()
		{
			string email = MakeAccount("pw");
			Start();
			Run("click FirstMenu/Recover");
			Run("type RecoverUsername " + email);
			Run("click RecoverButton");
			TestHost.WaitUntil(() => Feedback == "We have sent you a recovery email please check your inbox/spam folders.", "the recovery");
		}

		[Fact]
		public void AMatchsProgressReachesTheServerAndComesBackAtTheNextLogin()
		{
			string email = MakeAccount("pw");
			Start();
			Run("click FirstMenu/Login");
			LogIn(email, "pw");
			WaitForWelcome();

			// What the match end does: the counters raised, then PushProgress.
			// The server's statistics cannot be read this time: the progress is pushed all the same.
			Me.kills = 4; Me.deaths = 2; Me.gamesPlayed = 3; Me.gamesWon = 1; Me.level = 2; Me.experience = 30;
			// The proxy is restored right after PushProgress returns, so only the requests that
			// call starts go to the closed port; later ones reach the backend.
			Action backendBack = BackendDown();
			Authentication.instance.PushProgress();
			backendBack();
			// Level 2 with 30: 100 to leave level 1 plus 30 gives 130.
			TestHost.WaitUntil(() => Post("GetExp.php", "email", email) == "x;130", "the experience on the server");
			// Indices 1, 2, 3 and 6 of the statistics reply: games played 3, kills 4, games won 1,
			// deaths 2.
			Assert.Equal(new[] { "3", "4", "1", "2" }, new[] { 1, 2, 3, 6 }.Select(i => Stats(email)[i]));

			Start();
			Run("click FirstMenu/Login");
			LogIn(email, "pw");
			WaitForWelcome();
			Assert.Equal("2", Text(Welcome + "Level"));
			Assert.Equal(30, TestHost.Find<Slider>(Welcome + "Experience").value);
			// Games lost 2 is games played 3 minus games won 1; rank 2 matches level 2.
			Assert.Equal(Statistics(4, 2, 1, 2, 2), Text(Welcome + "Statistics"));
		}

		[Fact]
		public void AGuestsProgressIsKeptOnTheDeviceAndRestoredByPlayAsGuest()
		{
			// Guest progress lives in the device's prefs, so both boots share this store.
			string prefs = TestHost.NewPrefs();
			Start(prefs);
			Run("click FirstMenu/PlayAsGuest");
			// The generated guest name, kept to check the welcome after the second boot.
			string guest = Me.username;
			Me.kills = 3; Me.deaths = 1; Me.gamesPlayed = 2; Me.gamesWon = 1; Me.level = 2; Me.experience = 10;
			// For a guest this saves to the device; the second boot reads it back.
			Authentication.instance.PushProgress();

			Start(prefs);
			Run("click FirstMenu/PlayAsGuest");
			WaitForWelcome();
			Assert.Equal("Welcome back, " + guest + "!", Text(Welcome + "Welcome"));
			Assert.Equal("2", Text(Welcome + "Level"));
			Assert.Equal(Statistics(3, 1, 1, 1, 2), Text(Welcome + "Statistics"));
		}

		[Fact]
		public void SingleplayerProfileLeaderboardAfterLoginAndSubmitScores()
		{
			string email = MakeAccount("pw");
			Start(null, () => { PlayerPrefs.SetInt("KillZombie", 7); PlayerPrefs.SetInt("KillSoldier", 3); PlayerPrefs.SetInt("Deaths", 2); });
			Run("click FirstMenu/SingleplayerProfile");
			// The profile may break lines with the platform's newline, so it is normalized before
			// the comparison.
			Assert.Equal("Kills zombie: 7\nKills soldier: 3\nTotal death: 2", Text("ProfileSingleplayer/Stats").Replace(Environment.NewLine, "\n"));

			Run("click ProfileSingleplayer/Leaderboard");
			// Without a login the leaderboard opens the login panel first.
			Assert.True(Active(Login + "Main"));
			LogIn(email, "pw");
			// Scans the scene for the slot labelled "1. " plus this name; "s &&" uses Unity's
			// object truth test, which also drops destroyed components.
			Func<SpRankingSlot> row = () => Engine.SceneObjects.Select(g => g.GetComponent<SpRankingSlot>())
				.FirstOrDefault(s => s && s.LevelAndUsername.text == "1. " + Name(email));
			TestHost.WaitUntil(() => row() != null, "my row in the leaderboard");
			Assert.True(Active("Canvas/LeaderboardSp"));
			// Zombie kills 7, soldier kills 3 and deaths 2 from the device, shown once logged in.
			Assert.Equal("7 3 2", row().KillsZombie.text + " " + row().killsHuman.text + " " + row().Deaths.text);
			Assert.StartsWith("# ", row().Rank.text);

			Run("click LeaderboardSp/Close");
			// Raises the zombie count to 9 so the submit can be told from the earlier values.
			Me.KillZombieSp = 9;
			Run("click FirstMenu/SingleplayerProfile");
			Run("click ProfileSingleplayer/SubmitScores");
			LogIn(email, "pw");
			// Posting only the email reads back the stored single-player stats, now 9, 3 and 2.
			TestHost.WaitUntil(() => Post("SetSpStats.php", "email", email) == "x;9;3;2;", "the submitted scores");
			TestHost.WaitUntil(() => Active("Canvas/ProfileSingleplayer"), "the profile");
		}

		// ---- the rules the jobs rest on ----

		[Fact]
		public void AStatisticsReplyKeepsTheLargerOfTheLocalAndTheServersCounts()
		{
			Account account = new Account { kills = 12, gamesPlayed = 1, IsGuest = true };
			// Server fields: games played 6, kills 9, games won 2, deaths 4 at index 6; local
			// kills 12 beat 9, games played 6 beats 1, and parsing clears IsGuest.
			AccountUtility.ParseAccountData(account, "x;6;9;2;0;0;4;0;0");
			Assert.Equal((6, 12, 2, 4, false), (account.gamesPlayed, account.kills, account.gamesWon, account.deaths, account.IsGuest));
		}

		/// <summary>
		/// An empty reply, an error text, and a reply whose second field is not a number.
		/// </summary>
		[Theory]
		[InlineData("")]
		[InlineData("Error: database down")]
		[InlineData("1;x;2")]
		public void AnEmptyOrMalformedReplyLeavesTheAccountAsItWas(string reply)
		{
			Account account = new Account { kills = 5, deaths = 3, gamesPlayed = 2, gamesWon = 1 };
			AccountUtility.ParseAccountData(account, reply);
			Assert.Equal((5, 3, 2, 1), (account.kills, account.deaths, account.gamesPlayed, account.gamesWon));
		}

		[Fact]
		public void ARankingRecordGivesPositionNameLevelAndCounts()
		{
			Start();
			Account account = new Account();
			// Position 4, email, total experience 350, kills 8, deaths 3, games played 5, games
			// won 2; the name keeps the part before '@'.
			AccountUtility.ParseRankingData(account, "4;cat@example.com;350;8;3;5;2");
			// 350 = level 3 and 50 (baseExp 100); the row shows level + 1, so the record keeps 2.
			Assert.Equal((4, "cat", 2, 50f, 8, 3, 5, 2), (account.PositionInRanking, account.username, account.level, account.experience,
				account.kills, account.deaths, account.gamesPlayed, account.gamesWon));
		}

		[Fact]
		public void LoginTurnsTheServersTotalExperienceIntoLevelAndExperience()
		{
			string email = MakeAccount("pw");
			Start();
			// Puts 350 on the server before the login reads it.
			Post("IncrementExperiencePoints.php", "email", email, "experience", "350");
			Run("click FirstMenu/Login");
			LogIn(email, "pw");
			WaitForWelcome();
			Assert.Equal((3, 50f), (Me.level, Me.experience));
			Assert.Equal("3", Text(Welcome + "Level"));
			// Level 3 needs 300: the 350 total minus 100 for level 1 and 200 for level 2 leaves 50
			// of 300.
			Assert.Equal((50f, 300f), (TestHost.Find<Slider>(Welcome + "Experience").value, TestHost.Find<Slider>(Welcome + "Experience").maxValue));
		}
	}
}
