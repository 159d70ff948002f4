/*
 * Drives the account screens through a singleton set in Awake. SetScreen takes an integer code and
 * switches between the login, register, recover, keep-or-reset stats, load-save, profile and
 * leaderboard panels. Start prefills the login fields from PlayerPrefs. SubmitScores and screen 6
 * both send the player to the login screen while setting a flag on Authentication.instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoginInterface : MonoBehaviour
{
	public static LoginInterface instance;
	public Text Feedback;

	public GameObject Main;
	public GameObject Register;
	public GameObject Recover;

	public InputField Username;
	public InputField RecoverUsername;
	public InputField Password;
	public InputField RegisterUsername;
	public InputField RegisterPassword;
	public InputField RegisterPasswordConfirm;
	public GameObject keepOrResetStatsPanel;
	public GameObject loadSavePanel;
	public GameObject profileSingleplayerPanel;
	public GameObject leaderboardSpPanel;

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		// GetString returns an empty string for a missing key, so a field is overwritten only when
		// a value was saved.
		if (!string.IsNullOrEmpty(PlayerPrefs.GetString("username")))
		{
			Username.text = PlayerPrefs.GetString("username");
		}
		if (!string.IsNullOrEmpty(PlayerPrefs.GetString("password")))
		{
			Password.text = PlayerPrefs.GetString("password");
		}
	}
	public void SubmitScores()
	{
		// Shows the login screen and activates this object before raising isSubmittingScore.
		LoginInterface.instance.SetScreen(0);
		gameObject.SetActive(true);
		Authentication.instance.isSubmittingScore = true;
	}
	/// <summary>
	/// Codes run from -1 (hide all) through 0 login, 1 register, 2 recover, 3 keep-or-reset stats,
	/// 4 load-save, 5 profile and 6 leaderboard; any other value changes nothing. loadSavePanel and
	/// profileSingleplayerPanel are null-checked in every case, while Main, Register and the others
	/// are used directly.
	/// </summary>
	public void SetScreen(int screen)
	{


		switch (screen)
		{

			// Hides Main, Register, Recover and the optional panels but leaves
			// keepOrResetStatsPanel as it was.
			case -1:
				Main.SetActive(false);
				Register.SetActive(false);
				Recover.SetActive(false);
				if (loadSavePanel)
				{
					loadSavePanel.SetActive(false);
				}
				if (profileSingleplayerPanel)
				{
					profileSingleplayerPanel.SetActive(false);
				}
				if (leaderboardSpPanel)
				{
					leaderboardSpPanel.SetActive(false);
				}
				break;

			case 0:
				// Feedback's color is reset to white only on this screen.
				Feedback.color = Color.white;
				Feedback.text = "Login , Create New Account or Recover your Password\n- Recover Your rank by Login\n-To see Leader Board you need to login to your account\n- If you want to submit your offline rank to your account will not work ";
				Main.SetActive(true);
				Recover.SetActive(false);
				Register.SetActive(false);
				if (loadSavePanel)
				{
					loadSavePanel.SetActive(false);
				}
				if (profileSingleplayerPanel)
				{
					profileSingleplayerPanel.SetActive(false);
				}
				if (leaderboardSpPanel)
				{
					leaderboardSpPanel.SetActive(false);
				}
				break;

			case 1:
				// Only the text changes here, so Feedback keeps whatever color it had.
				Feedback.text = "Fill all the fields to create your account";
				Main.SetActive(false);
				Register.SetActive(true);
				Recover.SetActive(false);
				if (loadSavePanel)
				{
					loadSavePanel.SetActive(false);
				}
				if (profileSingleplayerPanel)
				{
					profileSingleplayerPanel.SetActive(false);
				}
				if (leaderboardSpPanel)
				{
					leaderboardSpPanel.SetActive(false);
				}
				break;

			case 2:
				Main.SetActive(false);
				Register.SetActive(false);
				// keepOrResetStatsPanel is left untouched here.
				Recover.SetActive(true);
				if (loadSavePanel)
				{
					loadSavePanel.SetActive(false);
				}
				if (profileSingleplayerPanel)
				{
					profileSingleplayerPanel.SetActive(false);
				}
				if (leaderboardSpPanel)
				{
					leaderboardSpPanel.SetActive(false);
				}
				break;
			case 3:
				// Recover is not hidden on this screen, so it stays visible if it was open.
				Main.SetActive(false);
				Register.SetActive(false);
				keepOrResetStatsPanel.SetActive(true);
				if (loadSavePanel)
				{
					loadSavePanel.SetActive(false);
				}
				if (profileSingleplayerPanel)
				{
					profileSingleplayerPanel.SetActive(false);
				}
				if (leaderboardSpPanel)
				{
					leaderboardSpPanel.SetActive(false);
				}
				break;
			case 4:
				// Recover and Feedback are left unchanged here.
				Main.SetActive(false);
				Register.SetActive(false);
				keepOrResetStatsPanel.SetActive(false);
				if (loadSavePanel)
				{
					loadSavePanel.SetActive(true);
				}
				if (profileSingleplayerPanel)
				{
					profileSingleplayerPanel.SetActive(false);
				}
				if (leaderboardSpPanel)
				{
					leaderboardSpPanel.SetActive(false);
				}
				break;
			case 5:
				// Recover is left unchanged, and the profile panel is the only one shown.
				Main.SetActive(false);
				Register.SetActive(false);
				keepOrResetStatsPanel.SetActive(false);
				if (loadSavePanel)
				{
					loadSavePanel.SetActive(false);
				}
				leaderboardSpPanel.SetActive(false);
				if (profileSingleplayerPanel)
				{
					profileSingleplayerPanel.SetActive(true);
				}

				break;
			case 6:
				Main.SetActive(false);
				Register.SetActive(false);
				keepOrResetStatsPanel.SetActive(false);
				if (loadSavePanel)
				{
					loadSavePanel.SetActive(false);
				}
				if (profileSingleplayerPanel)
				{
					profileSingleplayerPanel.SetActive(false);
				}
				
				// Without a logged-in username, the code shows the login screen, which hides the
				// other panels including the leaderboard, and sets isGoingSpLeaderboard. Otherwise
				// the leaderboard opens directly.
				if (string.IsNullOrEmpty(Authentication.instance.MyAccount.username)){
					this.SetScreen(0);
					instance.gameObject.SetActive(true);
					Authentication.instance.isGoingSpLeaderboard = true;
				}
				else
				{
					leaderboardSpPanel.SetActive(true);
				}


				break;
		}
	}
}
