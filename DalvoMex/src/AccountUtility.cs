using UnityEngine;
using System.Globalization;

/// <summary>
/// Fills Account objects: the guest profile from the local progress, and the web backend's replies.
/// </summary>
public static class AccountUtility
{
	// Turns the current account into a guest, from the progress PushProgress keeps for guests.
	public static void GenerateGuest()
	{
		Account account = Authentication.instance.MyAccount;

		if (account == null)
		{
			account = new Account();
			Authentication.instance.MyAccount = account;
		}

		string guestName = PlayerPrefs.GetString("GuestName");

		if (string.IsNullOrEmpty(guestName))
		{
			guestName = "Guest" + Random.Range(1000, 10000);
			PlayerPrefs.SetString("GuestName", guestName);
		}

		account.IsGuest = true;
		account.username = guestName;
		account.level = Mathf.Max(1, PlayerPrefs.GetInt("Level"));
		account.experience = PlayerPrefs.GetInt("Experience");
		account.kills = PlayerPrefs.GetInt("Kills");
		account.deaths = PlayerPrefs.GetInt("Deaths");
		account.gamesPlayed = PlayerPrefs.GetInt("OldGamesPlayed");
		account.gamesWon = PlayerPrefs.GetInt("OldGamesWon");
		account.PositionInRanking = 0;
	}

	// Reads the PostStatistics.php reply: [1] gamesPlayed, [2] kills, [3] gamesWon, [6] deaths.
	// The larger of the local and the server value is kept.
	public static void ParseAccountData(Account account, string data)
	{
		account.IsGuest = false;

		if (string.IsNullOrEmpty(data))
		{
			return;
		}

		string[] values = data.Split(';');

		account.gamesPlayed = Mathf.Max(account.gamesPlayed, ReadInt(values, 1));
		account.kills = Mathf.Max(account.kills, ReadInt(values, 2));
		account.gamesWon = Mathf.Max(account.gamesWon, ReadInt(values, 3));
		account.deaths = Mathf.Max(account.deaths, ReadInt(values, 6));
	}

	// Reads one getbest.php / getworst.php record:
	// "position;username;experience;kills;deaths;gamesPlayed;gamesWon" (experience is the total).
	public static void ParseRankingData(Account account, string record)
	{
		account.IsGuest = false;

		if (string.IsNullOrEmpty(record))
		{
			return;
		}

		string[] values = record.Trim().Split(';');

		account.PositionInRanking = ReadInt(values, 0);
		account.username = values.Length > 1 ? values[1].Split('@')[0] : string.Empty;
		account.kills = ReadInt(values, 3);
		account.deaths = ReadInt(values, 4);
		account.gamesPlayed = ReadInt(values, 5);
		account.gamesWon = ReadInt(values, 6);

		// Total experience into level and the experience within that level, as Login does. The row
		// (RankingPlayerSpot.Feed) adds one to the level, so it is kept one lower, as the KDR parsing does.
		float exp = ReadInt(values, 2);
		int level = 1;
		float baseExp = GameResources.instance != null ? GameResources.instance.baseExp : 0;

		while (baseExp > 0 && baseExp * level <= exp)
		{
			exp -= baseExp * level;
			level++;
		}

		account.level = level - 1;
		account.experience = exp;
	}

	public static bool IsEnoughLevel(Account account, int requiredLevel)
	{
		if (account == null)
		{
			return requiredLevel <= 0;
		}

		return account.level >= requiredLevel;
	}

	// The integer at index, 0 when the reply is shorter or holds no number there.
	public static int ReadInt(string[] values, int index)
	{
		int value;

		if (index < values.Length && int.TryParse(values[index].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
		{
			return value;
		}

		return 0;
	}
}
