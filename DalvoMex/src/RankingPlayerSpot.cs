/*
 * One leaderboard row. Feed fills it from an Account, and the two number columns depend on
 * LobbyInterface.activeLeaderboardId: kills and deaths for "KDR", wins and losses for "WLR".
 */
using UnityEngine;
using UnityEngine.UI;

public class RankingPlayerSpot : MonoBehaviour
{
    public Account account;
    public Text Rank;
    public Text LevelAndUsername;
    public Text Kills;
    public Text Deaths;
    public Image RankSprite;

    void LateUpdate()
    {
        transform.localScale = new Vector3(1, 1, 1);
    }

    public void Feed()
    {
        // This raises the Account object's own level, then caps it at 50: 49 becomes 50, and 50
        // becomes 51 and is capped back to 50. Calling Feed twice on the same account adds 2
        // before the cap.
        account.level++;
        this.Rank.text = ("# " + account.PositionInRanking.ToString());

        if(this.account.level > 50)
        {
            this.account.level = 50;
        }

        this.LevelAndUsername.text = account.level.ToString() + ". " + account.username;

        if(LobbyInterface.instance.activeLeaderboardId == "KDR")
        {
            Kills.text = account.kills.ToString();
            Deaths.text = account.deaths.ToString();
        }else if(LobbyInterface.instance.activeLeaderboardId == "WLR")
        {
            Kills.text = account.gamesWon.ToString();
            // Losses are games played minus games won: 10 played and 4 won shows 6.
            Deaths.text = (account.gamesPlayed - account.gamesWon).ToString();
        }

        this.RankSprite.sprite = GameResources.instance.GetRankSpriteByLevel(account.level);
    }
}
