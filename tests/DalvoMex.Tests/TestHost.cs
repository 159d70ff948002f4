// The tests' harness: a fresh game per test (own PlayerPrefs file, fast fixed frames), Play's commands,
// the stand-in servers as child processes on free loopback ports, and a second game process for multiplayer.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Play;
using UnityEngine;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DalvoMex.Tests
{
	public static class TestHost
	{
		public static readonly string Root = FindRoot();
		static readonly string Temp = Directory.CreateTempSubdirectory("dalvomex-tests").FullName;
		static readonly List<Process> children = new List<Process>(), secondGames = new List<Process>();
		static string accountProxy, photonServer;
		static StringWriter log;

		static TestHost()
		{
			AppDomain.CurrentDomain.ProcessExit += (s, e) => { foreach (Process p in children) Kill(p); };
		}

		/// <summary>A fresh game at its first scene, with a new PlayerPrefs file (or the one named, to restart a game).</summary>
		public static void Boot(string prefs = null)
		{
			Host.RealTime = false;
			PhotonNetwork.Disconnect(); // a previous test's room would make this game a networked one
			PlayerPrefs.UseFile(prefs ?? NewPrefs());
			log = new StringWriter();
			Console.SetOut(log);
			Host.Boot();
			Host.Start();
		}

		/// <summary>A game at the LOGIN scene (a fresh one, or restarted on the PlayerPrefs file given), the relay running.</summary>
		public static void AtLogin(string prefs = null)
		{
			PhotonRelay();
			Boot(prefs);
			if (Run("scene") == "Privacy")
				Run("click AgreeButton");
		}

		/// <summary>From the LOGIN scene's first menu into the single-player map MotelSP, with the menu's remembered choices.</summary>
		public static void SingleplayerMotel()
		{
			Run("click FirstMenu/Singleplayer");
			Run("click ChooseMap");
			Run("click Slots/MotelSP");
			Run("click Maps/Play");
			Run("wait 0.2");
			Assert.Equal("MotelSP", Run("scene"));
		}

		/// <summary>A guest in the region's lobby.</summary>
		public static void Lobby(string region, string prefs = null)
		{
			AtLogin(prefs);
			Run("click FirstMenu/PlayAsGuest");
			Run("click Regions/" + region);
			WaitForLobby();
		}

		public static void WaitForLobby()
		{
			WaitUntil(() => PhotonNetwork.insideLobby && Run("scene") == "Main" && LobbyInterface.instance, "the lobby", 30);
		}

		/// <summary>A room of the mode on the Canyon map (round time in minutes), made by a guest of the Europe lobby, who is its master; waits for the map.</summary>
		public static string EnterMap(string mode, float minutes = 10)
		{
			EndSecondGames();
			Lobby("Europe");
			string room = mode + Guid.NewGuid().ToString("N").Substring(0, 8);
			RoomOptions options = new RoomOptions { maxPlayers = 8 };
			options.customRoomProperties = new Hashtable { { "GameMode", mode }, { "MapName", "Canyon" }, { "RoundTime", minutes }, { "Password", "" }, { "Version", 1 } };
			options.customRoomPropertiesForLobby = new[] { "GameMode", "MapName", "Password", "Version" };
			PhotonNetwork.CreateRoom(room, options, TypedLobby.Default);
			WaitUntil(() => Run("scene") == "Canyon" && RoomMultiplayerMenu.instance && RoomMultiplayerMenu.instance.isActiveAndEnabled, "the map", 30);
			Host.Frames(0.1f);
			return room;
		}

		public static string NewPrefs()
		{
			return Path.Combine(Temp, Guid.NewGuid().ToString("N") + ".prefs");
		}

		/// <summary>Everything the game printed since Boot (Debug.Log, stand-in lines).</summary>
		public static string Output { get { return log.ToString(); } }

		/// <summary>One command as typed; fails the test on a command error.</summary>
		public static string Run(string command)
		{
			string result = Host.Run(command);
			Assert.False(result.StartsWith("error:"), command + " → " + result);
			Host.Settle();
			return result;
		}

		public static string Show() { return Host.Run("show"); }

		public static T Find<T>(string path) where T : Component { return Host.Find(path).GetComponent<T>(); }

		/// <summary>Runs frames until the condition holds, letting real time pass for network replies.</summary>
		public static void WaitUntil(Func<bool> condition, string what, float seconds = 15)
		{
			Stopwatch sw = Stopwatch.StartNew();
			while (!condition())
			{
				Assert.True(sw.Elapsed.TotalSeconds < seconds, "timed out waiting for " + what);
				Host.Frame();
				Thread.Sleep(2);
			}
		}

		// ---- the stand-in servers ----

		/// <summary>The web backend stand-in (once per test run); the game reaches it through http_proxy.</summary>
		public static void AccountServer()
		{
			if (accountProxy == null)
			{
				int port = FreePort();
				StartServer("AccountServer", port.ToString());
				accountProxy = "http://127.0.0.1:" + port;
				Environment.SetEnvironmentVariable("http_proxy", accountProxy);
			}
		}

		/// <summary>The Photon cloud stand-in (once per test run); the game reaches it through PHOTON_SERVER.</summary>
		public static void PhotonRelay()
		{
			if (photonServer == null)
			{
				int port = FreePort();
				StartServer("PhotonServer", port.ToString());
				photonServer = "127.0.0.1:" + port;
				Environment.SetEnvironmentVariable("PHOTON_SERVER", photonServer);
			}
		}

		static void StartServer(string name, string port)
		{
			// A watchdog shell ends the server when the test process is gone (the runner may kill it without ProcessExit).
			string command = "dotnet \"" + Dll("stubs/" + name, name) + "\" " + port + " & s=$!; while kill -0 " + Environment.ProcessId
				+ " 2>/dev/null; do sleep 1; done; kill $s";
			ProcessStartInfo info = new ProcessStartInfo("sh", new[] { "-c", command });
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			children.Add(Process.Start(info));
			WaitForPort(int.Parse(port));
		}

		/// <summary>A second game process running a script of Play commands (the other player).</summary>
		public static Process SecondGame(string script, out StringWriter output)
		{
			string file = Path.Combine(Temp, Guid.NewGuid().ToString("N") + ".play");
			File.WriteAllText(file, script);
			output = new StringWriter();
			Process p = Start(Dll("DalvoMex/Play", "Play"), "--script " + file, NewPrefs(), output);
			secondGames.Add(p);
			return p;
		}

		/// <summary>The commands that bring another player into the region's lobby as a guest, the pistol in his loadout.</summary>
		public static string GuestInLobby(string region)
		{
			return "click AgreeButton\nclick FirstMenu/PlayAsGuest\nclick Regions/" + region + "\nwait 2\nclick LoadoutPanel/Pistol\n";
		}

		/// <summary>Another player: a guest of the region's lobby who joins the first room of the Find list, then runs the commands.</summary>
		public static Process OtherPlayer(string region, string commands, out StringWriter output)
		{
			return SecondGame(GuestInLobby(region) + "click Menu/Find\nwait 1\nclick Rooms/MatchSpot(Clone)/Join\nwait 2\n" + commands + "\nquit\n", out output);
		}

		/// <summary>Waits for the other player's script to end; returns what his game printed.</summary>
		public static string Finish(Process other, StringWriter output)
		{
			Assert.True(other.WaitForExit(60000), "the other player did not finish");
			other.WaitForExit();
			lock (output) return output.ToString();
		}

		/// <summary>The other player's body as this client holds it.</summary>
		public static PlayerNetworkController OtherBody()
		{
			return UnityEngine.Object.FindObjectsOfType<PlayerNetworkController>().FirstOrDefault(p => !p.photonView.isMine);
		}

		/// <summary>Ends the second games still running (a failed test's room would stay in the lobby's list).</summary>
		public static void EndSecondGames()
		{
			foreach (Process p in secondGames)
				Kill(p);
			secondGames.Clear();
		}

		static Process Start(string dll, string args, string prefs = null, StringWriter output = null)
		{
			ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + dll + "\" " + args);
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			info.RedirectStandardError = true;
			if (prefs != null)
				info.Environment["DALVOMEX_PREFS"] = prefs;
			if (accountProxy != null)
				info.Environment["http_proxy"] = accountProxy;
			if (photonServer != null)
				info.Environment["PHOTON_SERVER"] = photonServer;
			Process p = Process.Start(info);
			p.OutputDataReceived += (s, e) => { if (e.Data != null && output != null) lock (output) output.WriteLine(e.Data); };
			p.ErrorDataReceived += (s, e) => { };
			p.BeginOutputReadLine();
			p.BeginErrorReadLine();
			children.Add(p);
			return p;
		}

		static string Dll(string project, string name)
		{
			string baseDir = Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory);
			string artifacts = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(baseDir)), name, Path.GetFileName(baseDir), name + ".dll");
			if (File.Exists(artifacts))
				return artifacts; // built with --artifacts-path: the projects lie side by side
			string dir = AppContext.BaseDirectory.Contains("/Release/") ? "Release" : "Debug";
			string dll = Path.Combine(Root, project, "bin", dir, "net10.0", name + ".dll");
			Assert.True(File.Exists(dll), dll + " is not built (build the solution first)");
			return dll;
		}

		static void WaitForPort(int port)
		{
			Stopwatch sw = Stopwatch.StartNew();
			while (true)
			{
				try
				{
					using (TcpClient c = new TcpClient())
					{
						c.Connect(IPAddress.Loopback, port);
						return;
					}
				}
				catch (SocketException)
				{
					Assert.True(sw.Elapsed.TotalSeconds < 20, "server on port " + port + " did not start");
					Thread.Sleep(100);
				}
			}
		}

		static int FreePort()
		{
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		static void Kill(Process p)
		{
			try { if (!p.HasExited) p.Kill(true); } catch (InvalidOperationException) { }
		}

		static string FindRoot()
		{
			string dir = AppContext.BaseDirectory;
			while (dir != null && !File.Exists(Path.Combine(dir, "DalvoMex.sln")))
				dir = Path.GetDirectoryName(dir);
			return dir;
		}
	}
}
