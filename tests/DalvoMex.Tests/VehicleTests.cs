// Issue 8, vehicles and helicopters: spawning, entering, driving and flying, vehicle weapons, damage and
// respawn, the perimeter, single player's car; played through Play's map scenes (a second Play process is
// the other player); then the rules they rest on.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Play;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace DalvoMex.Tests
{
	public class VehicleTests
	{
		const string Map = "Canyon";

		// ---- helpers ----

		static string Run(string command) => TestHost.Run(command);
		static RoomMultiplayerMenu Match => RoomMultiplayerMenu.instance;
		static string Feedback => IngameFeedback.instance.IsOpened ? IngameFeedback.instance.text.text : "";

		/// <summary>Creates a room of the mode on the map as a guest (the master) and waits for the map.</summary>
		static string Enter(string mode = "TDM")
		{
			TestHost.PhotonRelay();
			if (PhotonNetwork.connected)
				PhotonNetwork.Disconnect();
			TestHost.Boot();
			Run("click AgreeButton");
			Run("click FirstMenu/PlayAsGuest");
			Run("click Regions/Europe");
			TestHost.WaitUntil(() => PhotonNetwork.insideLobby && Run("scene") == "Main", "the lobby");
			string room = "Cars" + Guid.NewGuid().ToString("N").Substring(0, 8);
			RoomOptions options = new RoomOptions { maxPlayers = 8 };
			options.customRoomProperties = new Hashtable { { "GameMode", mode }, { "MapName", Map }, { "RoundTime", 10 } };
			options.customRoomPropertiesForLobby = new[] { "GameMode", "MapName" };
			PhotonNetwork.CreateRoom(room, options, TypedLobby.Default);
			TestHost.WaitUntil(() => Run("scene") == Map && Match && Match.isActiveAndEnabled, "the map");
			Host.Frames(0.1f);
			return room;
		}

		/// <summary>Joins team 0 (SWAT) or 1 (Mercenary) from the scoreboard.</summary>
		static void Join(int team) => Run("click IngameUI/Scores/" + (team == 0 ? "TeamA" : "TeamB") + "/JoinTeam");

		static GameObject Vehicle(string kind, string team) =>
			Engine.SceneObjects.First(g => g.name == kind + "(Clone)" && Team(g) == team);

		static string Team(GameObject v) =>
			v.GetComponent<VehicleBehaviour>() ? v.GetComponent<VehicleBehaviour>().teamName : v.GetComponent<HelicopterBehaviour>().teamName;

		/// <summary>The local player stands before the vehicle (its back, behind) and looks at it.</summary>
		static void WalkUpTo(GameObject vehicle)
		{
			Match.Player.transform.position = vehicle.transform.position - vehicle.transform.forward * 5;
			GameObject mark = new GameObject("LookHere");
			mark.transform.position = vehicle.transform.position + Vector3.up;
			Run("look LookHere");
			UnityEngine.Object.Destroy(mark);
		}

		/// <summary>The local player walks up to the vehicle and gets in with E.</summary>
		static VehicleBehaviour GetIn(GameObject vehicle)
		{
			WalkUpTo(vehicle);
			Run("key w 1");
			Run("key e");
			Host.Frames(0.3f);
			return vehicle.GetComponent<VehicleBehaviour>();
		}

		// ---- the jobs ----

		[Fact]
		public void InTeamDeathmatchTheMasterSpawnsEachTeamsVehiclesWithItsLookAndNoneInZombies()
		{
			Enter();
			Assert.Equal(6, VehicleHandler.instance.Vehicles.Count);
			foreach (var p in Vehicles.SpawnPoints)
			{
				GameObject v = Vehicle(p.prefab, p.team == 0 ? "SWAT" : "Mercenary");
				Assert.Equal(p.position, v.transform.position);
			}
			Join(0);
			Host.Frames(0.2f);
			Assert.Equal(Color.blue, Vehicle("Car", "SWAT").GetComponent<Renderer>().material.color);
			WalkUpTo(Vehicle("Car", "Mercenary"));
			Host.Frames(0.2f);
			Assert.Equal(Color.red, Vehicle("Car", "Mercenary").GetComponent<Renderer>().material.color);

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
			Assert.Equal("[E] To Enter", Feedback);
			Run("key e");
			Host.Frames(0.3f);

			VehicleBehaviour vb = car.GetComponent<VehicleBehaviour>();
			Assert.True(vb.IsBeingDriven && vb.PlayerInside == Match.Player && vb.photonView.isMine);
			Assert.Equal(CameraMode.VehicleChase, VehicleDetector.instance.mode);
			Assert.Equal(AmmoDisplayMode.Vehicle, AmmoDisplay.instance.mode);
			Assert.Equal(vb.photonView.viewID, PlayerSync.GetPlayersInVehicle()[Match.Player.GetPhotonView().viewID]);
			string screen = TestHost.Show();
			Assert.Contains("Car(Clone)/HUD/Name  \"Car\"", screen);
			Assert.Contains("VehicleCrosshair  image Vehicles/CrosshairCar", screen);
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
			Assert.True(car.transform.position.z > start.z + 10, "the car drove " + (car.transform.position - start));
			float yaw = car.transform.eulerAngles.y;
			Run("key w 0.5");
			Run("key d 1");
			Assert.NotEqual(yaw, car.transform.eulerAngles.y);
			Camera view = Camera.main;
			float look = view.transform.eulerAngles.y;
			Run("mouse 10 0");
			Assert.NotEqual(look, view.transform.eulerAngles.y);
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
			Assert.NotEqual(0, tank.GetComponent<RTCTankController>().rotationValueL[0]);
			Host.Frames(1f);
			Run("key e");
			Host.Frames(0.2f);

			GameObject heli = Vehicle("Helicopter", "SWAT");
			WalkUpTo(heli);
			Run("key w 1");
			Run("key e");
			TestHost.WaitUntil(() => heli.GetComponent<HelicopterBehaviour>().IsBeingDriven, "the helicopter's seat");
			Assert.Equal(CameraMode.HelicopterChase, VehicleDetector.instance.mode);
			start = heli.transform.position;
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
			Run("mouse 0 -4");
			Run("key mouse 1");
			Assert.Contains(Engine.SceneObjects, g => g.name == "VehicleBullet(Clone)");
			Assert.InRange(vb.CurWeapon.CurAmmoSpent, 5, 12);
			Assert.Equal((30 - vb.CurWeapon.CurAmmoSpent) + " | 30", Match.ammoText.text);
			Run("key mouse 3");
			Assert.True(IngameInterface.instance.ReloadingSprite.enabled);
			Host.Frames(3f);
			Assert.False(IngameInterface.instance.ReloadingSprite.enabled);
			Assert.Equal("30 | 30", Match.ammoText.text);

			Run("key 2");
			Assert.Equal("Rockets", vb.CurWeapon.Name);
			Run("key n");
			Assert.Equal("MachineGun", vb.CurWeapon.Name);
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
			Assert.True(Vector3.Distance(Match.Player.transform.position, car.transform.position - car.transform.right * 5 + Vector3.up * 2) < 0.5f);
			Assert.True(Match.Player.GetComponent<CharacterController>().enabled);
			Assert.True(WeaponManager.i.gameObject.activeInHierarchy);
			Assert.Empty(PlayerSync.GetPlayersInVehicle());
			Assert.DoesNotContain("Car(Clone)/HUD", TestHost.Show());
		}
	}
}
