// Stand-in for the game's PHP web backend: the endpoints (Register, Login, statistics, experience, leaderboards, ranking) and the account store.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace AccountServer
{
	public class Record
	{
		public string Email;
		public string Username;
		public string Salt;
		public string Hash;
		public int GamesPlayed, GamesWon, TimesDestroyed, ShotsFired, BombsDropped, PlanesDestroyed, CarriersDestroyed, BombsHit;
		public double Experience;
		public int KillZombie, KillSoldier, TotalDeath;
	}

	public class Backend
	{
		public const string UnknownLeaderboard = "Error: The leaderboard ID you specified does not exist.";
		const int LeaderboardSize = 100;
		const int RankingListSize = 10;

		readonly Dictionary<string, Record> accounts = new Dictionary<string, Record>(StringComparer.OrdinalIgnoreCase);

		// Routes by the file name of the path (Login.php, getbest.php, ...); the host does not matter.
		public string Handle(string path, Dictionary<string, string> f, out int status)
		{
			status = 200;
			string name = path.Substring(path.LastIndexOf('/') + 1).ToLowerInvariant();
			lock (accounts)
			{
				switch (name)
				{
					case "register.php": return Register(Get(f, "email"), Get(f, "username"), Get(f, "password"));
					case "login.php": return Login(Get(f, "email"), Get(f, "password"));
					case "poststatistics.php": return PostStatistics(f);
					case "getexp.php": return GetExp(Get(f, "email"));
					case "incrementexperiencepoints.php": return IncrementExperience(Get(f, "email"), Get(f, "experience"));
					case "setspstats.php": return SetSpStats(f);
					case "getleaderboard.php": return Leaderboard(Get(f, "leaderboardID"));
					case "recover.php": return Recover(Get(f, "email"));
					case "getposition.php": return Position(Find(Get(f, "username"))).ToString(CultureInfo.InvariantCulture);
					case "getbest.php": return RankingList(false);
					case "getworst.php": return RankingList(true);
				}
			}
			status = 404;
			return "Not Found";
		}

		static string Get(Dictionary<string, string> f, string key)
		{
			return f.TryGetValue(key, out string v) ? v.Trim() : "";
		}

		Record Find(string emailOrUsername)
		{
			if (string.IsNullOrEmpty(emailOrUsername)) return null;
			if (accounts.TryGetValue(emailOrUsername, out Record r)) return r;
			return accounts.Values.FirstOrDefault(a => string.Equals(a.Username, emailOrUsername, StringComparison.OrdinalIgnoreCase));
		}

		// A name goes into ';', ' ' and '|' separated replies, so none of those may be in it.
		static bool ValidName(string s)
		{
			return s.Length > 0 && s.Length <= 100 && !s.Any(ch => char.IsWhiteSpace(ch) || ch == ';' || ch == '|' || char.IsControl(ch));
		}

		string Register(string email, string username, string password)
		{
			if (username.Length == 0) username = email;
			if (!ValidName(email) || email.IndexOf('@') <= 0) return "Error: Invalid email.";
			if (!ValidName(username)) return "Error: Invalid username.";
			if (password.Length == 0) return "Error: Invalid password.";
			if (accounts.ContainsKey(email)) return "Error: That account already exists.";
			if (accounts.Values.Any(a => string.Equals(a.Username, username, StringComparison.OrdinalIgnoreCase))) return "Error: That username is taken.";

			byte[] salt = RandomNumberGenerator.GetBytes(16);
			var r = new Record { Email = email, Username = username, Salt = Convert.ToBase64String(salt), Hash = Convert.ToBase64String(HashPassword(password, salt)) };
			accounts[email] = r;
			Console.WriteLine("registered " + email);
			return "Success";
		}

		static byte[] HashPassword(string password, byte[] salt)
		{
			return Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password), salt, 10000, HashAlgorithmName.SHA256, 32);
		}

		string Login(string email, string password)
		{
			Record r;
			if (!accounts.TryGetValue(email, out r)) return "Username is invalid;";
			byte[] expected = Convert.FromBase64String(r.Hash);
			byte[] got = HashPassword(password, Convert.FromBase64String(r.Salt));
			if (!CryptographicOperations.FixedTimeEquals(expected, got)) return "Username is valid;Password is invalid;";
			return "Username is valid;Password is valid;";
		}

		static bool TryInt(Dictionary<string, string> f, string key, out int value)
		{
			value = 0;
			return f.TryGetValue(key, out string s) && int.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
		}

		// Keeps the larger of the stored and the posted value.
		static void Max(Dictionary<string, string> f, string key, ref int stored)
		{
			if (TryInt(f, key, out int v) && v > stored)
				stored = v;
		}

		// Reply: position;gamesPlayed;planesDestroyed;gamesWon;shotsFired;bombsDropped;timesDestroyed;carriersDestroyed;bombsHit
		string PostStatistics(Dictionary<string, string> f)
		{
			Record r = accounts.TryGetValue(Get(f, "email"), out Record found) ? found : null;
			if (r == null) return "0;0;0;0;0;0;0;0;0";
			Max(f, "gamesPlayed", ref r.GamesPlayed);
			Max(f, "gamesWon", ref r.GamesWon);
			Max(f, "timesDestroyed", ref r.TimesDestroyed);
			Max(f, "shotsFired", ref r.ShotsFired);
			Max(f, "bombsDropped", ref r.BombsDropped);
			Max(f, "planesDestroyed", ref r.PlanesDestroyed);
			Max(f, "carriersDestroyed", ref r.CarriersDestroyed);
			Max(f, "bombsHit", ref r.BombsHit);
			return string.Join(";", new[] { Position(r), r.GamesPlayed, r.PlanesDestroyed, r.GamesWon, r.ShotsFired, r.BombsDropped, r.TimesDestroyed, r.CarriersDestroyed, r.BombsHit }
				.Select(n => n.ToString(CultureInfo.InvariantCulture)));
		}

		// The game reads the total with int.Parse, so it never goes past int.MaxValue.
		static long Exp(Record r)
		{
			return (long)Math.Floor(Math.Min(r.Experience, int.MaxValue));
		}

		string GetExp(string email)
		{
			Record r = accounts.TryGetValue(email, out Record found) ? found : null;
			return "x;" + (r == null ? 0 : Exp(r)).ToString(CultureInfo.InvariantCulture);
		}

		string IncrementExperience(string email, string experience)
		{
			if (!accounts.TryGetValue(email, out Record r)) return "Error: Unknown account.";
			// The game sends float.ToString() of the player's culture: a decimal comma is possible.
			if (!double.TryParse(experience.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out double exp) || double.IsNaN(exp) || double.IsInfinity(exp))
				return "Error: Invalid experience.";
			if (exp > r.Experience)
				r.Experience = exp;
			return "Success";
		}

		string SetSpStats(Dictionary<string, string> f)
		{
			Record r = accounts.TryGetValue(Get(f, "email"), out Record found) ? found : null;
			if (r == null) return "x;0;0;0;";
			Max(f, "KillZombie", ref r.KillZombie);
			Max(f, "KillSoldier", ref r.KillSoldier);
			Max(f, "TotalDeath", ref r.TotalDeath);
			return "x;" + r.KillZombie + ";" + r.KillSoldier + ";" + r.TotalDeath + ";";
		}

		static double Ratio(int a, int b)
		{
			return (double)a / Math.Max(1, b);
		}

		// Records "name;a;b;c;" each followed by one space, best first.
		string Leaderboard(string id)
		{
			IEnumerable<Record> all = accounts.Values;
			IOrderedEnumerable<Record> sorted;
			Func<Record, string> row;
			switch (id)
			{
				case "KDR":
					sorted = all.OrderByDescending(r => Ratio(r.PlanesDestroyed, r.TimesDestroyed)).ThenByDescending(r => r.PlanesDestroyed);
					row = r => r.PlanesDestroyed + ";" + r.TimesDestroyed + ";" + Exp(r);
					break;
				case "WLR":
					sorted = all.OrderByDescending(r => Ratio(r.GamesWon, r.GamesPlayed)).ThenByDescending(r => r.GamesWon);
					row = r => r.GamesPlayed + ";" + r.GamesWon + ";" + Exp(r);
					break;
				case "Sp":
					sorted = all.OrderByDescending(r => (long)r.KillZombie + r.KillSoldier).ThenBy(r => r.TotalDeath);
					row = SpRow;
					break;
				case "Sp1":
					sorted = all.OrderByDescending(r => r.KillZombie).ThenBy(r => r.TotalDeath);
					row = SpRow;
					break;
				case "Sp2":
					sorted = all.OrderByDescending(r => r.KillSoldier).ThenBy(r => r.TotalDeath);
					row = SpRow;
					break;
				default:
					return UnknownLeaderboard;
			}
			var sb = new StringBuilder();
			foreach (var r in sorted.ThenBy(r => r.Email, StringComparer.OrdinalIgnoreCase).Take(LeaderboardSize))
				sb.Append(r.Username).Append(';').Append(row(r)).Append("; ");
			return sb.ToString();
		}

		static string SpRow(Record r)
		{
			return r.KillZombie + ";" + r.KillSoldier + ";" + r.TotalDeath;
		}

		string Recover(string email)
		{
			if (accounts.ContainsKey(email))
				Console.WriteLine("recovery mail for " + email + " would be sent here (stand-in: no mail)");
			return "If that account exists, a recovery email has been sent.";
		}

		// The overall ranking: total experience, then kills, then fewer deaths.
		List<Record> Ranking()
		{
			return accounts.Values.OrderByDescending(r => r.Experience).ThenByDescending(r => r.PlanesDestroyed)
				.ThenBy(r => r.TimesDestroyed).ThenBy(r => r.Email, StringComparer.OrdinalIgnoreCase).ToList();
		}

		int Position(Record r)
		{
			return r == null ? 0 : Ranking().IndexOf(r) + 1;
		}

		// Records "position;username;experience;kills;deaths;gamesPlayed;gamesWon|": best first, or worst first.
		string RankingList(bool worst)
		{
			var ranking = Ranking();
			var sb = new StringBuilder();
			int count = Math.Min(RankingListSize, ranking.Count);
			for (int k = 0; k < count; k++)
			{
				int i = worst ? ranking.Count - 1 - k : k;
				var r = ranking[i];
				sb.Append(i + 1).Append(';').Append(r.Username).Append(';').Append(Exp(r)).Append(';')
					.Append(r.PlanesDestroyed).Append(';').Append(r.TimesDestroyed).Append(';')
					.Append(r.GamesPlayed).Append(';').Append(r.GamesWon).Append('|');
			}
			return sb.ToString();
		}
	}
}
