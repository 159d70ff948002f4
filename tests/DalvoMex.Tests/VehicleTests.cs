// Vehicles and helicopters: spawning, entering, driving and flying, vehicle weapons, damage and
// respawn, the perimeter, single player's car; played through Play's map scenes (a second Play process is
// the other player); then the rules they rest on.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Play;
using UnityEngine;
using Xunit;

namespace DalvoMex.Tests
{
	/// <summary>
	/// Each test enters a fresh room through EnterMap, which first ends any second games still
	/// running and then boots a new game. Because of this, vehicles, scores and deaths do not carry
	/// over between tests.
	/// </summary>
	public class VehicleTests
	{
		// ---- helpers ----

		static string Run(string command) => TestHost.Run(command);
		/// <summary>
		/// The room's menu singleton, which holds the local player, the ammo text, the
		/// active-vehicle list and the stealing switch.
		/// </summary>
		static RoomMultiplayerMenu Match => RoomMultiplayerMenu.instance;
		/// <summary>
		/// Reads the in-game prompt only while it is open, so a closed prompt reads as an empty
		/// string instead of its last text.
		/// </summary>
		static string Feedback => IngameFeedback.instance.IsOpened ? IngameFeedback.instance.text.text : "";

		static string Enter(string mode = "TDM") => TestHost.EnterMap(mode);

		/// <summary>Joins team 0 (SWAT) or 1 (Mercenary) from the scoreboard.</summary>
		static void Join(int team) => Run("click IngameUI/Scores/" + (team == 0 ? "TeamA" : "TeamB") + "/JoinTeam");

		/// <summary>
		/// Finds the spawned clone of a prefab by its kind and team name. First throws if nothing
		/// matches, which fails the test.
		/// </summary>
		static GameObject Vehicle(string kind, string team) =>
			Engine.SceneObjects.First(g => g.name == kind + "(Clone)" && Team(g) == team);

		/// <summary>
		/// Cars and tanks carry VehicleBehaviour and helicopters carry HelicopterBehaviour, and
		/// both hold teamName.
		/// </summary>
		static string Team(GameObject v) =>
			v.GetComponent<VehicleBehaviour>() ? v.GetComponent<VehicleBehaviour>().teamName : v.GetComponent<HelicopterBehaviour>().teamName;

		/// <summary>The local player stands before the vehicle (its back, behind) and looks at it.</summary>
		static void WalkUpTo(GameObject vehicle)
		{
			// Places the player five units behind the vehicle along its forward axis.
			Match.Player.transform.position = vehicle.transform.position - vehicle.transform.forward * 5;
			// The look command aims at a named object, so a temporary marker one unit above the
			// vehicle's origin gives it a target. The marker is destroyed right after the look.
			GameObject mark = new GameObject("LookHere");
			mark.transform.position = vehicle.transform.position + Vector3.up;
			Run("look LookHere");
			UnityEngine.Object.Destroy(mark);
		}

		/// <summary>The local player walks up to the vehicle and presses E; the seat comes back through the relay.</summary>
		static VehicleBehaviour GetIn(GameObject vehicle, bool seated = true)
		{
			WalkUpTo(vehicle);
			// One second of w closes most of the five-unit gap before E is pressed.
			Run("key w 1");
			Run("key e");
			VehicleBehaviour vb = vehicle.GetComponent<VehicleBehaviour>();
			// With seated false the caller is checking a refusal, so there is no wait for the
			// seat.
			if (seated)
				Seated(vb);
			return vb;
		}

		/// <summary>
		/// Waits up to five seconds, because the seat is confirmed through the relay rather than at
		/// the moment the key is pressed.
		/// </summary>
		static void Seated(VehicleBehaviour vb) => TestHost.WaitUntil(() => vb.IsBeingDriven && vb.PlayerInside == Match.Player, "the seat", 5);

		/// <summary>
		/// Reads a custom property of the local Photon player, such as Kills or Deaths.
		/// </summary>
		static object Prop(string key) => PhotonNetwork.player.customProperties[key];

		/// <summary>Turns the chase camera's pitch (degrees, down positive) with the mouse.</summary>
		static void Pitch(float degrees) =>
			Run("mouse 0 " + (-degrees / Settings.instance.OriginalSensitivity).ToString(System.Globalization.CultureInfo.InvariantCulture));

		// ---- the jobs ----

		[Fact]
		public void InTeamDeathmatchTheMasterSpawnsEachTeamsVehiclesWithItsLookAndNoneInZombies()
		{
			Enter();
			// There are six vehicles in all. Each spawn point must have a clone of its prefab for
			// its team (team 0 is SWAT, 1 is Mercenary) at exactly its position.
			Assert.Equal(6, VehicleHandler.instance.Vehicles.Count);
			foreach (var p in Vehicles.SpawnPoints)
			{
				GameObject v = Vehicle(p.prefab, p.team == 0 ? "SWAT" : "Mercenary");
				Assert.Equal(p.position, v.transform.position);
			}
			Join(0);
			Host.Frames(0.2f);
			// After joining SWAT, the player's own team's car is blue. The other team's car, once
			// looked at, is red.
			Assert.Equal(Color.blue, Vehicle("Car", "SWAT").GetComponent<Renderer>().material.color);
			WalkUpTo(Vehicle("Car", "Mercenary"));
			Host.Frames(0.2f);
			Assert.Equal(Color.red, Vehicle("Car", "Mercenary").GetComponent<Renderer>().material.color);

			// The 11 seconds of frames give a Zombies room time to spawn vehicles, and it must
			// have no VehicleDamage at all.
			Enter("Zombies");
			Host.Frames(11f);
			Assert.Empty(UnityEngine.Object.FindObjectsOfType<VehicleDamage>());
		}

		[Fact]
		public void WalkingUpToACarOffersItAndEPutsThePlayerInWithTheChaseCameraAndTheVehicleHud()
		{
			Enter();
			Join(0);
			GameObject car = Vehicle("Car", "SWAT");
			WalkUpTo(car);
			Run("key w 1");
			// The prompt shows while the player stands in front of his team's car, before E is
			// pressed.
			Assert.Equal("[E] To Enter", Feedback);
			Run("key e");
			VehicleBehaviour vb = car.GetComponent<VehicleBehaviour>();
			Seated(vb);
			Assert.True(vb.photonView.isMine);
			Assert.Equal(CameraMode.VehicleChase, VehicleDetector.instance.mode);
			Assert.Equal(AmmoDisplayMode.Vehicle, AmmoDisplay.instance.mode);
			// PlayerSync maps the player's view ID to the view ID of the vehicle he sits in.
			Assert.Equal(vb.photonView.viewID, PlayerSync.GetPlayersInVehicle()[Match.Player.GetPhotonView().viewID]);
			string screen = TestHost.Show();
			Assert.Contains("Car(Clone)/HUD/Name  \"Car\"", screen);
			Assert.Contains("VehicleCrosshair  image Vehicles/CrosshairCar", screen);
			// The text shows rounds left in the current weapon set against its size.
			Assert.Contains("AmmoText  \"30 | 30\"", screen);
			Assert.Contains("image Vehicles/MachineGun", screen);
		}

		[Fact]
		public void WasdDriveTheCarAndTheTankTheHelicopterFliesTheMouseTurnsAndZoomsTheCamera()
		{
			Enter();
			Join(0);
			GameObject car = Vehicle("Car", "SWAT");
			GetIn(car);
			Vector3 start = car.transform.position;
			Run("key w 2");
			// Two seconds of w must carry the car more than 10 units along +z. The message gives
			// the actual displacement.
			Assert.True(car.transform.position.z > start.z + 10, "the car drove " + (car.transform.position - start));
			float yaw = car.transform.eulerAngles.y;
			// The car needs speed to turn, so w is held before a.
			Run("key w 0.5");
			Run("key a 1");
			Assert.NotEqual(yaw, car.transform.eulerAngles.y);
			Camera view = Camera.main;
			float look = view.transform.eulerAngles.y;
			Run("mouse 10 0");
			Assert.NotEqual(look, view.transform.eulerAngles.y);
			// Holding the right mouse button zooms. After half a second the field of view must be
			// under 40.
			Run("key Mouse1");
			Host.Frames(0.5f);
			Assert.True(view.fieldOfView < 40, "zoom " + view.fieldOfView);
			Host.Frames(1f);
			Run("key e");
			Host.Frames(0.2f);

			GameObject tank = Vehicle("Tank", "SWAT");
			GetIn(tank);
			start = tank.transform.position;
			Run("key w 2");
			Assert.True(tank.transform.position.z > start.z + 4, "the tank drove " + (tank.transform.position - start));
			// The tank's left track rotation value must have left zero while it drives.
			Assert.NotEqual(0, tank.GetComponent<RTCTankController>().rotationValueL[0]);
			Host.Frames(1f);
			Run("key e");
			Host.Frames(0.2f);

			GameObject heli = Vehicle("Helicopter", "SWAT");
			WalkUpTo(heli);
			Run("key w 1");
			Run("key e");
			// The helicopter has HelicopterBehaviour and not VehicleBehaviour, so the steps of
			// GetIn are written out here with their own wait.
			TestHost.WaitUntil(() => heli.GetComponent<HelicopterBehaviour>().IsBeingDriven, "the helicopter's seat");
			Assert.Equal(CameraMode.HelicopterChase, VehicleDetector.instance.mode);
			start = heli.transform.position;
			// Three seconds of space must lift the helicopter more than one unit and spin up its
			// main rotor.
			Run("key space 3");
			Assert.True(heli.transform.position.y > start.y + 1, "the helicopter rose " + (heli.transform.position - start));
			Assert.True(heli.GetComponent<HelicopterController>().MainRotorController.RotarSpeed > 0);
			Run("key w 1");
			Assert.True(heli.transform.position.z > start.z + 5, "the helicopter flew " + (heli.transform.position - start));
		}

		[Fact]
		public void Mouse0FiresTheWeaponSetThenReloadsAndTheKeysSwitchTheSet()
		{
			Enter();
			Join(0);
			GameObject car = Vehicle("Car", "SWAT");
			VehicleBehaviour vb = GetIn(car);
			// Tilts the view down before firing.
			Run("mouse 0 -4");
			Run("key mouse 1");
			Assert.Contains(Engine.SceneObjects, g => g.name == "VehicleBullet(Clone)");
			// One second of fire spends 5 to 12 rounds, and the text shows 30 minus that count
			// over 30.
			Assert.InRange(vb.CurWeapon.CurAmmoSpent, 5, 12);
			Assert.Equal((30 - vb.CurWeapon.CurAmmoSpent) + " | 30", Match.ammoText.text);
			// Three more seconds of fire must leave the set reloading, with the reload sprite
			// showing.
			Run("key mouse 3");
			Assert.True(IngameInterface.instance.ReloadingSprite.enabled);
			// The rockets are taken up while the machine gun reloads; the reload refills the machine gun.
			Run("key 2");
			Assert.Equal("Rockets", vb.CurWeapon.Name);
			// Three seconds finish the reload, so switching back to the machine gun shows it full
			// again.
			Host.Frames(3f);
			Assert.False(IngameInterface.instance.ReloadingSprite.enabled);
			Run("key n");
			Assert.Equal("MachineGun", vb.CurWeapon.Name);
			Assert.Equal("30 | 30", Match.ammoText.text);
			Run("key m");
			Assert.Equal("Rockets", vb.CurWeapon.Name);
		}

		[Fact]
		public void EGetsThePlayerOutBesideTheVehicleWithHisOwnViewWeaponsAndHud()
		{
			Enter();
			Join(0);
			GameObject car = Vehicle("Car", "SWAT");
			VehicleBehaviour vb = GetIn(car);
			Host.Frames(1f);
			Run("key e");
			Host.Frames(0.2f);
			Assert.Null(vb.PlayerInside);
			Assert.False(vb.IsBeingDriven);
			Assert.Equal(CameraMode.FPS, VehicleDetector.instance.mode);
			Assert.Equal(AmmoDisplayMode.Player, AmmoDisplay.instance.mode);
			// The exit point is five units to the car's left and two units up, within half a unit.
			Assert.True(Vector3.Distance(Match.Player.transform.position, car.transform.position - car.transform.right * 5 + Vector3.up * 2) < 0.5f);
			// The character controller and the weapons come back on, and his entry in PlayerSync's
			// map is removed.
			Assert.True(Match.Player.GetComponent<CharacterController>().enabled);
			Assert.True(WeaponManager.instance.gameObject.activeInHierarchy);
			Assert.False(PlayerSync.GetPlayersInVehicle().ContainsKey(Match.Player.GetPhotonView().viewID));
			Assert.DoesNotContain("Car(Clone)/HUD", TestHost.Show());
			Host.Frames(1f);
			Assert.InRange(Match.Player.transform.position.y, -0.05f, 0.05f); // he has come down onto the ground
		}

		[Fact]
		public void RammingHurtsTheOtherTeamAndAWreckKillsItsDriverAndItsSpawnMakesANewOne()
		{
			Enter();
			Join(0);
			// Bob joins the Mercenaries and walks out of his spawn (about 9 m).
			Process bob = TestHost.OtherPlayer("Europe", "click IngameUI/Scores/TeamB/JoinTeam\nkey w 1.5\nwait 10", out StringWriter output);
			TestHost.WaitUntil(() => TestHost.OtherBody(), "Bob's body", 40);
			PlayerNetworkController him = TestHost.OtherBody();
			Vector3 spawn = him.transform.position;
			// Waits until the other body is more than 7 units from where it first appeared, so he
			// is walking in a known direction.
			TestHost.WaitUntil(() => Vector3.Distance(him.transform.position, spawn) > 7, "Bob's walk");
			GameObject car = Vehicle("Car", "SWAT");
			GetIn(car);

			// Ramming: 25 damage a unit of speed. The car stands 14 m ahead of Bob's walk, facing him.
			Vector3 walk = (him.transform.position - spawn).normalized;
			// Puts the car 14 units further along his walk and turns it to face back toward him,
			// so w drives straight into him.
			car.transform.position = him.transform.position + walk * 14;
			car.transform.rotation = Quaternion.LookRotation(-walk);
			Run("key w 2");
			PlayerDamage hurt = him.GetComponent<PlayerDamage>();
			// A missing PlayerDamage counts as a hit (the body is gone); otherwise his hp must be
			// below 100.
			Assert.True(!hurt || hurt.hp < 100, "Bob's hp " + (hurt ? hurt.hp : 0));
			bob.Kill();
			// A car driven away from its spawn is not made again there.
			Host.Frames(10.5f);
			// After 10.5 s there is still exactly one SWAT car: the one being driven, with no new
			// one at the spawn.
			Assert.Single(Engine.SceneObjects, g => g.name == "Car(Clone)" && Team(g) == "SWAT");

			// A wreck from the world's damage (lava, the perimeter) takes its driver along.
			car.GetComponent<VehicleDamage>().ApplyDamage(150);
			Host.Frames(0.2f);
			Assert.False(car);
			Assert.Null(Match.Player);
			// The wreck kills its driver, so this player's Deaths is 1 and his active-vehicle list
			// is empty.
			Assert.Equal(1, Prop("Deaths"));
			Assert.Contains(Engine.SceneObjects, g => g.name == "CarWreck(Clone)");
			Assert.Empty(Match.ActiveVehicles);
			Host.Frames(10.5f);
			// After another 10.5 s a new car stands within one unit of spawn point 0.
			Assert.Contains(Engine.SceneObjects, g => g.name == "Car(Clone)" && Vector3.Distance(g.transform.position, Vehicles.SpawnPoints[0].position) < 1);
		}

		[Fact]
		public void LeavingThePerimeterWarnsAndKillsTheDriverAndAnEmptyUsedVehicleIsDestroyed()
		{
			Enter();
			Join(0);
			GameObject car = Vehicle("Car", "SWAT");
			GetIn(car);
			Vector3 inside = car.transform.position;
			// Moves the car 10 units past the perimeter's half-size on the negative z side.
			car.transform.position = new Vector3(inside.x, 0, -Vehicles.PerimeterHalfSize - 10);
			Host.Frames(0.5f);
			Assert.Equal("OUT OF BATTLE PERIMETER. GO BACK OR YOU WILL DIE.", Feedback);
			// Half a second outside, the countdown already reads 9.
			Assert.Equal("9", IngameFeedback.instance.count.text);
			car.transform.position = inside;
			Host.Frames(0.2f);
			// Driving back inside clears the warning. The next 10 s then pass without a death.
			Assert.Equal("", Feedback);
			Host.Frames(10f);
			Assert.NotNull(Match.Player);

			car.transform.position = new Vector3(inside.x, 0, -Vehicles.PerimeterHalfSize - 10);
			// Staying outside for 10.2 s kills the driver.
			Host.Frames(10.2f);
			Assert.Null(Match.Player);
			Assert.Equal(1, Prop("Deaths"));
			// The emptied car outlasts its driver for a while and is gone within a further 10.2 s,
			// leaving a wreck.
			Assert.True(car, "the empty car is still there for a while");
			Host.Frames(10.2f);
			Assert.False(car);
			Assert.Contains(Engine.SceneObjects, g => g.name == "CarWreck(Clone)");

			// A helicopter counts its empty time afresh after each ride: 6 s, a ride, 6 s more leave it standing.
			Join(0);
			GameObject heli = Vehicle("Helicopter", "SWAT");
			HelicopterBehaviour hb = heli.GetComponent<HelicopterBehaviour>();
			// Two rides each followed by 6 s empty make 12 s of empty time in all, yet the
			// helicopter stays.
			for (int ride = 0; ride < 2; ride++)
			{
				WalkUpTo(heli);
				Run("key w 1");
				Run("key e");
				TestHost.WaitUntil(() => hb.IsBeingDriven, "the helicopter's seat", 5);
				Host.Frames(1f);
				Run("key e");
				Host.Frames(6f);
			}
			Assert.True(heli);
		}

		[Fact]
		public void InSinglePlayerTheCarIsEnteredDrivenRunsAiOverForTheRewardAndIsLeft()
		{
			// Single player runs without Photon, so any connection left over is dropped before
			// booting.
			if (PhotonNetwork.connected)
				PhotonNetwork.Disconnect();
			TestHost.Boot();
			Run("click AgreeButton");
			// These prefs unlock the Zombies enemy, the SpTime mode and the MotelSP map and make
			// them the remembered choices. SingleplayerMotel's clicks depend on them.
			PlayerPrefs.SetString("UnlockedEnemys", "Zombies;Humans;ImZombie;");
			PlayerPrefs.SetString("ZombiesUnlockedGameModes", "SpTime;");
			PlayerPrefs.SetString("ZombiesSpTimeUnlockedMaps", "MotelSP;");
			PlayerPrefs.SetString("LastSpEnemy", "Zombies");
			PlayerPrefs.SetString("LastSpMode", "SpTime");
			TestHost.SingleplayerMotel();

			GameObject car = Host.Find("SpCar");
			VehicleBehaviour vb = car.GetComponent<VehicleBehaviour>();
			Transform me = GameObject.FindWithTag("Player").transform.root;
			// Walks in 0.2 s steps, aiming again each time, until within 3.5 units of the car.
			while (Vector3.Distance(me.position, car.transform.position) > 3.5f)
			{
				Run("look SpCar");
				Run("key w 0.2");
			}
			Run("look SpCar");
			Assert.Equal("[E] To Enter", IngameFeedback.instance.text.text);
			Run("key e");
			// In single player the seat is taken at once, with no relay to wait for.
			Assert.True(vb.IsBeingDriven);
			Assert.Equal(CameraMode.VehicleChase, VehicleDetector.instance.mode);
			Assert.True(car.GetComponent<SinglePlayerDamage>().enabled);

			// A zombie is placed six units ahead of the car, in its path.
			GameObject zombie = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Ai/Zombie"), car.transform.position + car.transform.forward * 6, Quaternion.identity);
			AI ai = zombie.GetComponent<AI>();
			int points = SinglePlayerGameManager.Instance.upgradePoints;
			Run("key w 1.5");
			Assert.True(ai.health <= 0);
			// Running it over must add its KillReward to the upgrade points exactly once.
			Assert.Equal(points + ai.KillReward, SinglePlayerGameManager.Instance.upgradePoints);

			Run("key e");
			Assert.False(vb.IsBeingDriven);
			Assert.Equal(CameraMode.FPS, VehicleDetector.instance.mode);
			// Getting out puts the player near the car's left side, within 3 units of the exit
			// point.
			Assert.True(Vector3.Distance(vb.transform.position - vb.transform.right * 5, GameObject.FindWithTag("Player").transform.position) < 3);
		}

		[Fact]
		public void APlayerWhoJoinsLaterSeesTheDriverInHisCarAndHisOwnCarIsShotDownWithHim()
		{
			Enter();
			Join(0);
			GameObject car = Vehicle("Car", "SWAT");
			GetIn(car);
			GameObject carB = Vehicle("Car", "Mercenary");
			VehicleBehaviour theirs = carB.GetComponent<VehicleBehaviour>();

			// Bob comes in later, sees the room, joins the Mercenaries and gets into their car.
			Process bob = TestHost.OtherPlayer("Europe", "wait 1\nobjects (Clone)\n" +
				"click IngameUI/Scores/TeamB/JoinTeam\nlook VehicleHandler/CarSpawnB\nkey w 3\nlook VehicleHandler/CarSpawnB\nkey e\nwait 15", out StringWriter output);
			// On a timeout, the other process's output is added to the failure message. The lock
			// matches the one in its output handler.
			try { TestHost.WaitUntil(() => theirs.IsBeingDriven, "Bob in his car", 40); }
			catch (Exception e) { lock (output) throw new Exception(e.Message + "\n" + output, e); }
			string seen;
			lock (output)
				seen = output.ToString();
			// The prefix "Car(Clone)  (-22" picks one car by the start of its printed position.
			string me = Line(seen, "_Soldier (1)(Clone)"), myCar = Line(seen, "Car(Clone)  (-22");
			// The later player's objects listing must show the same position for this player's
			// body and his car, proving he sees the driver seated. The whole output is the failure
			// message.
			Assert.True(me != null && myCar != null && me.Substring(me.IndexOf("  (")) == myCar.Substring(myCar.IndexOf("  (")), seen);
			// PlayerSync here must also map the other driver to his car.
			Assert.Equal(PlayerSync.GetPlayersInVehicle()[theirs.PlayerInside.GetPhotonView().viewID], carB.GetPhotonView().viewID);

			// Turned to Bob's car (+x) and aimed a little down: the machine gun wrecks it with Bob in it.
			Run("mouse " + (90 / Settings.instance.OriginalSensitivity).ToString(System.Globalization.CultureInfo.InvariantCulture) + " 0");
			// Aims 4.4 degrees down so the machine gun's rounds reach the other car.
			Pitch(4.4f);
			Run("key mouse 2");
			TestHost.WaitUntil(() => !carB, "Bob's car wrecked", 15);
			// The wreck counts as a kill for this player.
			Assert.Equal(1, Prop("Kills"));
			TestHost.WaitUntil(() => Engine.SceneObjects.Any(g => g.name == "CarWreck(Clone)"), "the wreck", 5);
			bob.Kill();
		}

		[Fact]
		public void AVehicleTheOtherPlayerDrivesIsHitByInfantryGunsHere()
		{
			Enter();
			Join(0);
			GameObject carB = Vehicle("Car", "Mercenary");
			VehicleBehaviour theirs = carB.GetComponent<VehicleBehaviour>();
			// Bob joins the Mercenaries and gets into their car.
			Process bob = TestHost.OtherPlayer("Europe", "click IngameUI/Scores/TeamB/JoinTeam\nlook VehicleHandler/CarSpawnB\nkey w 3\n" +
				"look VehicleHandler/CarSpawnB\nkey e\nwait 10", out StringWriter output);
			TestHost.WaitUntil(() => theirs.IsBeingDriven, "Bob in his car", 40);

			// Standing five units behind the other player's car, infantry fire must lower its
			// VehicleDamage Health.
			WalkUpTo(carB);
			VehicleDamage damage = carB.GetComponent<VehicleDamage>();
			float health = damage.Health;
			Run("key fire");
			Assert.True(damage.Health < health);
			bob.Kill();
		}

		/// <summary>
		/// Returns the first trimmed line that starts with the prefix, or null if there is none.
		/// </summary>
		static string Line(string output, string start) =>
			output.Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.StartsWith(start));

		// ---- the rules ----

		[Fact]
		public void TheOtherTeamsCarIsRefusedUnlessStealingIsAllowed()
		{
			Enter();
			Join(0);
			GameObject car = Vehicle("Car", "Mercenary");
			VehicleBehaviour vb = GetIn(car, false);
			// An enemy car gives no enter prompt, and E leaves it empty.
			Assert.NotEqual("[E] To Enter", Feedback);
			Assert.False(vb.IsBeingDriven);
			// With stealing allowed, the same E seats the player.
			Match.AllowVehicleStealing = true;
			Run("key e");
			Seated(vb);
		}

		[Fact]
		public void ASecondVehicleOfAKindIsRefusedWhileTheFirstIsActive()
		{
			Enter();
			Join(0);
			// A made-up active Car entry makes the next car be refused.
			Match.ActiveVehicles.Add(new VehicleKind { name = "Car", actor = new GameObject("MyOtherCar") });
			VehicleBehaviour vb = GetIn(Vehicle("Car", "SWAT"), false);
			Assert.Equal("Your other Vehicle is still active!", Feedback);
			Assert.False(vb.IsBeingDriven);

			// Once that entry is removed, entering works and the car's own kind becomes the only
			// active entry.
			Match.RemoveActiveVehicle("Car");
			Host.Frames(1f);
			Run("key e");
			Seated(vb);
			Assert.Same(vb.kind, Match.ActiveVehicles.Single());
		}

		[Fact]
		public void AWeaponSetFiresItsBurstThenCoolsDownBeforeFiringAgain()
		{
			Enter();
			Join(0);
			VehicleBehaviour vb = GetIn(Vehicle("Car", "SWAT"));
			Pitch(10);
			Run("key 2");
			VehicleWeaponSet rockets = vb.CurWeapon;
			// Rockets fire 4 rounds per burst, then cool down for 5 s.
			Assert.Equal(("Rockets", 4, 5f), (rockets.Name, rockets.AmmoToSpendTilCooldown, rockets.Cooldown));
			// 2.2 s of fire spends the whole burst, with more than 2 s of cooldown left.
			Run("key mouse 2.2");
			Assert.Equal(4, rockets.CurAmmoSpent);
			Assert.True(rockets.CurCooldown > 2);
			// Fire held during the cooldown spends nothing.
			Run("key mouse 2");
			Assert.Equal(4, rockets.CurAmmoSpent);
			// Three more seconds end the cooldown and reset the spent count to 0, so 0.6 s of fire
			// spends one rocket.
			Host.Frames(3f);
			Assert.Equal(0, rockets.CurAmmoSpent);
			Run("key mouse 0.6");
			Assert.Equal(1, rockets.CurAmmoSpent);
		}
	}
}
