// The host's part of the first scene file: the privacy (GDPR consent) screen.
using UnityEngine;
using UnityEngine.UI;
using static Play.SceneKit;

namespace Play
{
	/// <summary>
	/// Builds the consent screen: a camera, an event system and one canvas holding the window,
	/// whose two buttons call into the PrivacyGDPR component on that window.
	/// </summary>
	public static class PrivacyScene
	{
		public const string Name = "Privacy";
		public const string PrivacyPolicyUrl = "http://www.ralvevik.com/privacy-policy";

		public static void Build()
		{
			MainCamera(new Vector3(0, 1, -10));
			EventSystem();

			GameObject canvas = Canvas("Canvas");
			GameObject window = Panel("PrivacyWindow", canvas);
			Label("Title", window, "Privacy");
			Text gameName = Label("GameName", window, "");
			Label("Message", window, "This game stores your settings and progress on this device and, when you log in, on our servers. Please read our privacy policy and agree to continue.");

			// The empty GameName label is handed to PrivacyGDPR together with the policy link and
			// LoginScene.Name as its Scene, all set inside Add's callback right after the
			// component is added.
			PrivacyGDPR privacy = Add<PrivacyGDPR>(window, p =>
			{
				p.GameName = gameName;
				p.URL = PrivacyPolicyUrl;
				p.Scene = LoginScene.Name;
			});

			// Both buttons are created after privacy exists, because their listeners are its
			// methods.
			Button("PrivacyPolicyButton", window, "Privacy policy", privacy.CheckPrivacy);
			Button("AgreeButton", window, "Agree", privacy.Agree);
		}
	}
}
