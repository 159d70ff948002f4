// The player and his weapons: moving and looking, firing and reloading, switching and hits,
// played in a single-player map through Play.
using System;
using System.Linq;
using Play;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace DalvoMex.Tests
{
	/// <summary>
	/// Every test gets a freshly booted game with the agreement clicked and the single-player motel
	/// map loaded, so each starts from the pistol at "12 | 4".
	/// </summary>
	public class WeaponsTests
	{
		public WeaponsTests()
		{
			// The order matters: the game boots, the agreement is dismissed, then the map loads.
			TestHost.Boot();
			Run("click AgreeButton");
			TestHost.SingleplayerMotel();
		}

		// ---- helpers ----

		static string Run(string command) => TestHost.Run(command);
		/// <summary>
		/// The first number is the rounds in the weapon; the second drops by one on each reload, as
		/// "0 | 4" becomes "12 | 3" below.
		/// </summary>
		static string Ammo => Host.Find("HUD/AmmoText").GetComponent<Text>().text;
		static string Grenades => Host.Find("HUD/NadeButton/Count").GetComponent<Text>().text;
		/// <summary>
		/// This goes up to the root, so that GetComponent calls such as FPScontroller's are made on
		/// the whole player rather than on the tagged object.
		/// </summary>
		static GameObject Player => GameObject.FindGameObjectWithTag("Player").transform.root.gameObject;
		static WeaponManager Weapons => WeaponManager.instance;
		/// <summary>
		/// This gives null when no carried weapon has that name, as List.Find does.
		/// </summary>
		static WeaponScript Gun(string name) => Weapons.allWeapons.Find(w => w.weaponName == name);

		// A gun of the game's list carried from now on, selected.
		static WeaponScript Carry(string name)
		{
			ConnectMenu.instance.Loadout.Add(GameResources.instance.GameWeapons.Find(w => w.Name == name));
			// The weapon manager is rebuilt from the loadout and the HUD's gun list is refreshed,
			// and a short wait follows so the new gun is selected before the check.
			Weapons.ReInit();
			AmmoDisplay.instance.SetGuns();
			Run("wait 0.1");
			Assert.Equal(name, Weapons.SelectedWeapon.weaponName);
			return Weapons.SelectedWeapon;
		}

		// An enemy from the map's AI prefab, standing still in front of the player (lower: the eye's ray meets the head).
		static AI Enemy(float z = 5, float y = 0)
		{
			// The 180-degree turn about y faces the enemy back along -z, toward the player, who
			// walks forward along +z.
			GameObject go = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Ai/Zombie"), new Vector3(0, y, z), Quaternion.Euler(0, 180, 0));
			// Registering the enemy with the spawner lets the kill test check that a death removes
			// it from aiAlive.
			AiSpawner.Instance.aiAlive.Add(go);
			go.GetComponent<UnityEngine.AI.NavMeshAgent>().speed = 0;
			return go.GetComponent<AI>();
		}

		// ---- the jobs ----

		[Fact]
		public void KeysMoveAndRunThePlayerTheMouseTurnsTheViewAndTheHeadBobs()
		{
			Transform player = Player.transform, cam = Camera.main.transform;
			float start = player.position.z, eye = cam.localPosition.y;
			Run("key w 0.5");
			float walked = player.position.z - start;
			// Half a second of walking covers 2.5 to 3.5 m, and running with shift covers about
			// twice that.
			Assert.InRange(walked, 2.5f, 3.5f);
			Assert.NotEqual(eye, cam.localPosition.y);
			start = player.position.z;
			Run("key shift+w 0.5");
			Assert.InRange(player.position.z - start, 4.5f, 5.5f);

			Run("key c");
			Assert.True(Player.GetComponent<FPScontroller>().crouch);
			start = player.position.z;
			Run("key w 0.5");
			// Crouching must slow the walk to at most half the earlier distance, plus 0.1 m of
			// slack.
			Assert.InRange(player.position.z - start, 1f, walked / 2 + 0.1f);

			PlayerPrefs.SetFloat("sensitivity", 2);
			float yaw = player.eulerAngles.y;
			// With sensitivity 2, ten mouse units turn the player 20 degrees; the check compares
			// to two decimal places.
			Run("mouse 10 0");
			Assert.Equal(yaw + 20, player.eulerAngles.y, 2);
		}

		[Fact]
		public void Mouse0FiresReloadsThrowsAndStabs()
		{
			Assert.Equal("12 | 4", Ammo);
			Run("key fire");
			Assert.Equal("11 | 4", Ammo);

			WeaponScript pistol = Weapons.SelectedWeapon;
			// Leaving one round means a second of firing empties the magazine and sets noBullets.
			pistol.machineGun.bulletsLeft = 1;
			Run("key fire 1");
			Assert.Equal("0 | 4", Ammo);
			Assert.True(pistol.noBullets);
			Run("key r");
			Image reloading = Host.Find("HUD/Reloading").GetComponent<Image>();
			Assert.True(reloading.enabled);
			Run("wait 2");
			Assert.Equal("12 | 3", Ammo);
			// The reload image is only disabled; its object stays active.
			Assert.True(!reloading.enabled && reloading.gameObject.activeSelf);

			WeaponScript shotgun = Carry("Shotgun");
			// The enemy is 2 m ahead and raised 0.3 m so the shotgun's pellets reach it, and 1000
			// health keeps it alive to be counted.
			AI ai = Enemy(2, 0.3f);
			ai.health = 1000;
			Run("key fire");
			Assert.Equal("7 | 4", Ammo);
			// Each pellet takes 12 health, so the loss is the pellet count times 12.
			Assert.Equal(1000 - shotgun.ShotGun.fractions * 12, ai.health);

			Run("key g");
			Assert.Equal("0", Grenades);
			Assert.NotNull(GameObject.Find("Nade"));
			Run("wait 2");
			Assert.Null(GameObject.Find("Nade"));
			Assert.Equal("Shotgun", Weapons.SelectedWeapon.weaponName);

			// V stabs with the first weapon, whose ammo shows "∞", and after a second the shotgun
			// is back.
			Run("key v");
			Assert.Equal("∞", Ammo);
			Assert.True(Weapons.allWeapons[0].isStabbingOrThrowingNade);
			Run("wait 1");
			Assert.Equal("Shotgun", Weapons.SelectedWeapon.weaponName);
		}

		[Fact]
		public void KeysTheWheelAndTheTouchButtonsSwitchWeaponsAndTheGridMarksIt()
		{
			Carry("Uzi");
			Transform grid = Host.Find("HUD/WeaponsGrid").transform;
			// The second child of each grid slot holds its selected or not-selected sprite.
			Func<int, Sprite> mark = i => grid.GetChild(i).GetChild(1).GetComponent<Image>().sprite;
			Sprite on = AmmoDisplay.instance.weaponSelectedSprite, off = AmmoDisplay.instance.weaponNotSelectedSprite;

			Run("key 1");
			Assert.Equal("Pistol", Weapons.SelectedWeapon.weaponName);
			Assert.Equal("12 | 4", Ammo);
			Assert.Same(on, mark(0));
			Assert.Same(off, mark(1));

			// One step of the scroll wheel moves from the pistol to the Uzi.
			Run("mouse 0 0 1");
			Run("wait 0.1");
			Assert.Equal("Uzi", Weapons.SelectedWeapon.weaponName);
			Assert.Equal("25 | 4", Ammo);
			Assert.Same(on, mark(1));

			ExecuteEvents.Execute(grid.GetChild(0).gameObject, new PointerEventData(EventSystem.current) { clickTime = 1 }, ExecuteEvents.pointerClickHandler);
			Run("wait 0.1");
			Assert.Equal("Pistol", Weapons.SelectedWeapon.weaponName);
			Assert.Same(on, mark(0));
		}

		[Fact]
		public void AShotMakesTheAiReactAndAKillPaysItsRewardAndLeavesTheSpawner()
		{
			// A zero error angle sends the shot straight at the enemy in front.
			Weapons.SelectedWeapon.errorAngle = 0;
			AI body = Enemy();
			int health = body.health;
			Run("key fire");
			Assert.Equal(health - 20, body.health);
			Assert.Equal(States.nul, body.state);

			SinglePlayerGameManager sp = SinglePlayerGameManager.Instance;
			int points = sp.upgradePoints;
			// One pistol shot takes 20 health, so 10 left makes the next shot a kill; the wait
			// lets the pistol fire again.
			body.health = 10;
			Run("wait 0.3");
			Run("key fire");
			Assert.DoesNotContain(body.gameObject, AiSpawner.Instance.aiAlive);
			Assert.Equal(points + body.KillReward, sp.upgradePoints);
			Assert.Equal("+$" + body.KillReward, sp.expForKillText.text);

			Run("wait 1");
			AI head = Enemy(5, -0.25f);
			// A body hit of 20 could not kill at 30 health, so this kill shows the head hit did at
			// least 30.
			head.health = 30;
			Run("key fire");
			Assert.DoesNotContain(head.gameObject, AiSpawner.Instance.aiAlive);
			Assert.Contains("HEADSHOT", sp.expForKillText.text);
		}
	}

	// The weapons in a match: a second game (the shooter) and this one (his target).
	public class WeaponsMatchTests
	{
		[Fact]
		public void InAMatchAShotHurtsTheEnemyAsItsAttackerAndIsReplayedOnTheOtherClients()
		{
			TestHost.PhotonRelay();
			// The room name is random, so the second game and this one meet only in this run's
			// room.
			string room = "W" + Guid.NewGuid().ToString("N").Substring(0, 6);
			// The second game creates the TDM room and joins team B, then walks at our player and
			// fires for two seconds before quitting.
			TestHost.SecondGame(TestHost.GuestInLobby("Europe") + "click LoadoutPanel/Uzi\nclick Menu/Create\nclick Modes/TDM\ntype MatchName " + room + "\nclick CreatePanel/CreateRoom\nwait 3\nclick TeamB/JoinTeam\n"
				+ "wait 8\nlook _Soldier (1)(Clone)/Body\nkey w 2.5\nlook _Soldier (1)(Clone)/Body\nkey fire 2\nwait 3\nquit\n", out _);

			TestHost.Lobby("Europe");
			TestHost.Run("click LoadoutPanel/Uzi");
			System.Diagnostics.Stopwatch sinceTry = System.Diagnostics.Stopwatch.StartNew();
			// Joining is retried once a second while in the lobby, since the room may not exist
			// yet.
			TestHost.WaitUntil(() =>
			{
				if (PhotonNetwork.insideLobby && sinceTry.ElapsedMilliseconds > 1000)
				{
					PhotonNetwork.JoinRoom(room);
					sinceTry.Restart();
				}
				return PhotonNetwork.room != null && Host.Run("scene") == "Canyon";
			}, "the shooter's match", 30);
			TestHost.Run("wait 0.5");
			TestHost.Run("click TeamA/JoinTeam");
			TestHost.WaitUntil(() => RoomMultiplayerMenu.instance.Player, "our player");
			PlayerDamage me = RoomMultiplayerMenu.instance.Player.GetComponent<PlayerDamage>();
			// With two players in the room, the only other one is the shooter.
			PhotonPlayer shooter = PhotonNetwork.otherPlayers[0];
			// Out of the spawn shield, which stops enemy shots.
			TestHost.WaitUntil(() => GameObject.Find("_BatGuys (1)(Clone)"), "the shooter's player");
			TestHost.Run("look _BatGuys (1)(Clone)/Body");
			TestHost.Run("key w 1");

			bool replayed = false;
			TestHost.WaitUntil(() =>
			{
				PlayerNetworkController copy = GameResources.instance.PlayerActors.Find(p => p && p.photonView.owner == shooter);
				// The Fire animation can be playing only briefly, so any poll that sees it sets
				// replayed for good.
				replayed |= copy && copy.GetComponentInChildren<Animation>().IsPlaying("Fire");
				return me.dead;
			}, "the shooter's shots", 40);
			Assert.True(replayed);
			TestHost.WaitUntil(() => shooter.customProperties["Kills"] is int kills && kills == 1, "the shooter's kill");
		}
	}
}
