/// <summary>
/// One player's account: the logged-in (or guest) profile, or a row of a leaderboard.
/// </summary>
[System.Serializable]
public class Account
{
	public string username;
	public int level = 1;
	public float experience;
	public int kills;
	public int deaths;
	public int gamesPlayed;
	public int gamesWon;
	public int PositionInRanking;

	// Single player totals
	public int KillZombieSp;
	public int KillSoldierSp;
	public int TotalDeathSp;

	public bool IsGuest;
}
