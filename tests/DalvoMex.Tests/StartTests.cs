// The start: the privacy screen, the LOGIN scene's first menu, playing as a guest, the links.
using System.Diagnostics;
using System.IO;
using Play;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace DalvoMex.Tests
{
	public class StartTests
	{
		/// <summary>
		/// Shows that agreeing is remembered in the PlayerPrefs file: the first boot stops at the
		/// privacy scene, and a second Boot on the same file goes straight to LOGIN.
		/// </summary>
		[Fact]
		public void PrivacyScreenShowsTheProductNameAndAgreeLeadsToLoginThenIsSkipped()
		{
			// The path is kept so that the second Boot reuses this file. Calling Boot with no
			// argument would make a fresh file and show the privacy scene again.
			string prefs = TestHost.NewPrefs();
			TestHost.Boot(prefs);
			Assert.Equal("Privacy", TestHost.Run("scene"));
			// Show prints text elements with their string in quotes, so the product name is
			// matched with its quotes.
			Assert.Contains("\"" + Host.ProductName + "\"", TestHost.Show());
			TestHost.Run("click PrivacyPolicyButton");
			// Opening a URL prints an "[OS] open URL:" line, which Output collects from everything
			// printed since Boot.
			Assert.Contains("[OS] open URL: " + PrivacyScene.PrivacyPolicyUrl, TestHost.Output);
			TestHost.Run("click AgreeButton");
			Assert.Equal("LOGIN", TestHost.Run("scene"));

			// Restarts the game on the same prefs file, so any agreement stored there carries
			// over.
			TestHost.Boot(prefs);
			Assert.Equal("LOGIN", TestHost.Run("scene"));
		}

		[Fact]
		public void PlayAsGuestShowsTheWelcomePanelAtLevelOne()
		{
			// AtLogin starts the relay before booting, because playing as a guest connects through
			// it.
			TestHost.AtLogin();
			TestHost.Run("click PlayAsGuest");
			// The short wait lets the guest sign-in finish before the screen is read.
			TestHost.Run("wait 0.2");
			string screen = TestHost.Show();
			// Guest names end in digits, so a pattern is matched rather than one exact name.
			Assert.Matches("\"Welcome back, Guest[0-9]+!\"", screen);
			Assert.Contains("image icons/1", screen);
			Assert.True(Authentication.instance.MyAccount.IsGuest);
			Assert.Equal(1, Authentication.instance.MyAccount.level);
			// The first menu is hidden once the welcome panel is up.
			Assert.False(Host.Find("Canvas/FirstMenu").activeInHierarchy);
		}

		[Fact]
		public void FirstMenuSwitchesToTheLoginRegisterAndRecoverScreens()
		{
			TestHost.AtLogin();
			TestHost.Run("click Canvas/FirstMenu/Login");
			Assert.True(Host.Find("Canvas/LoginInterface/Main").activeInHierarchy);
			Assert.Contains(LoginScene.LoginHelp.Split('\n')[0], TestHost.Show());

			// Back returns to the first menu, and its CreateAccount button is reachable only from
			// there.
			TestHost.Run("click Canvas/LoginInterface/Main/Back");
			TestHost.Run("click Canvas/FirstMenu/CreateAccount");
			Assert.True(Host.Find("Canvas/LoginInterface/Register").activeInHierarchy);
			// Opening Register deactivates Main, so only one login screen is active at a time.
			Assert.False(Host.Find("Canvas/LoginInterface/Main").activeInHierarchy);

			TestHost.Run("click Canvas/LoginInterface/Register/BackToLogin");
			TestHost.Run("click Canvas/LoginInterface/Main/ShowRecover");
			Assert.True(Host.Find("Canvas/LoginInterface/Recover").activeInHierarchy);
			Assert.Contains(LoginScene.RecoverHelp, TestHost.Show());
		}

		[Fact]
		public void MainMenuButtonsTurnRedUnderTheMouseAndOpenTheirPage()
		{
			TestHost.AtLogin();
			Renderer facebook = TestHost.Find<Renderer>("MainMenu/Facebook");
			TestHost.Run("hover MainMenu/Facebook");
			// Hovering tints the button's material red. Moving to another button turns the first
			// one back to white.
			Assert.Equal(Color.red, facebook.material.color);
			TestHost.Run("hover MainMenu/Youtube");
			Assert.Equal(Color.white, facebook.material.color);
			Assert.Equal(Color.red, TestHost.Find<Renderer>("MainMenu/Youtube").material.color);

			TestHost.Run("click MainMenu/Youtube");
			Assert.Contains("[OS] open URL: https://www.youtube.com/channel/", TestHost.Output);
			// Following a link leaves the game running. Quit only sets Application.quitRequested.
			Assert.False(Host.Done);
			TestHost.Run("click MainMenu/Quit");
			Assert.True(Application.quitRequested);
		}

		[Fact]
		public void ThePirateCheckStaysOffOutsideItsPage()
		{
			TestHost.AtLogin();
			Assert.Equal(0, checkwebforpirate.SuperWeapons);
		}

		// The start as a player runs it: the Play program with a script, its stdout read (the browser's
		// window line comes from the native WebGL stand-in).
		[Fact]
		public void PlayProgramOpensTheLinksWindowsThroughTheBrowserLibrary()
		{
			// The second process has its own new prefs file, so its script must agree to the
			// privacy screen first. Its links go through the browser library, which prints
			// "[browser] open window:" lines to stdout.
			Process p = TestHost.SecondGame("click AgreeButton\nclick Quanerio\nclick MelnotoGamesPlaystore\nquit\n", out StringWriter output);
			// The timed wait limits the run to 60 s. The wait with no argument after it also waits
			// for the redirected stdout to be read to its end, so the captured text is complete.
			Assert.True(p.WaitForExit(60000));
			p.WaitForExit();
			string text = output.ToString();
			Assert.Contains("[browser] open window: http://www.portal-one.example/links/game.php?more", text);
			Assert.Contains("[browser] open window: https://play.google.com/store/apps/developer?id=SampleDeveloperTwo", text);
		}
	}
}
