/*
 * Fills the welcome panel with name, level bar, total experience, rank icon and stats. The static
 * instance is set in Awake, so the last panel to wake is the one reached through it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class WelcomeWindowBehaviour : MonoBehaviour
{
    public static WelcomeWindowBehaviour instance;

    public Text Welcome, Username;
    public Slider experience;
    public Text exp;
    public Text Level;
    public Text Statistics;
    public Image Rank;

    private void Awake()
    {
        instance = this;
    }

    public void SetUserInfo( string username, float experience, int level  )
    {
        Welcome.text = "Welcome back, " + username + "!";
        Username.text = username;

        // The bar's maximum grows with level: baseExp 100 at level 3 gives 300.
        this.experience.maxValue = GameResources.instance.baseExp * level;
        this.experience.value = experience;

        Level.text = level.ToString();
        float totalExp = 0;

        // Adds baseExp × i for each level below the stored "Level" pref, not the level argument;
        // with pref 3 and baseExp 100 that is 100 + 200 = 300, before current experience is added.
        for(int i = 1; i < PlayerPrefs.GetInt("Level"); i++)
		{
			totalExp += GameResources.instance.baseExp * i;
		}

		totalExp += Authentication.instance.MyAccount.experience;
		exp.text = "Experiance: " + totalExp;
        // Stats are blanked until the ranking coroutine finishes.
        Statistics.text = string.Empty;

        Rank.sprite = GameResources.instance.GetRankSpriteByLevel(level);

        StartCoroutine(GetPositionInRanking());
    }

    System.Collections.IEnumerator GetPositionInRanking()
    {
        // Waits for the ranking request to finish before reading MyAccount, so the stats use its
        // results.
        yield return StartCoroutine(Authentication.instance._GetPositionInRanking());


        // Games lost is derived as gamesPlayed minus gamesWon; the "Rank" line prints
        // MyAccount.level.
        Statistics.text = "Rank: #" + Authentication.instance.MyAccount.level + "\n" +
            "Kills: " + Authentication.instance.MyAccount.kills + "\n" +
               "Deaths: " + Authentication.instance.MyAccount.deaths + "\n" +
               "Games won: " + Authentication.instance.MyAccount.gamesWon + "\n" +
               "Games lost: " + (Authentication.instance.MyAccount.gamesPlayed - Authentication.instance.MyAccount.gamesWon);


    }
}
