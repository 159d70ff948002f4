/*
 * Fills one ranking row's text fields from its account, recomputing the level from experience
 * before display.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ExitGames.Client.Photon;
using UnityEngine.SceneManagement;
public class SpRankingSlot : MonoBehaviour
{
    public Account account;

    public Text Rank;
    public Text LevelAndUsername;
    public Text KillsZombie;
    public Text killsHuman;
    public Text Deaths;
    public Image RankSprite;


    public void Feed()
    {

        Rank.text = "# " + account.PositionInRanking;

        // Raises the level while experience reaches baseExp times the level. With baseExp 100,
        // level 1 and 250 experience, it stops at 3. The result is capped at 50 and written back
        // into the account.
        while (GameResources.instance.baseExp * account.level <= account.experience)
        {
            account.level++;
        }
        if (account.level > 50)
            account.level = 50;

        LevelAndUsername.text = account.level + ". " + account.username;

        KillsZombie.text = account.KillZombieSp + "";
        killsHuman.text = account.KillSoldierSp + "";

        Deaths.text = account.TotalDeathSp + "";
    }
}
