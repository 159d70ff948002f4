/*
 * Fills in and shows the end-of-match results panel. Show and Hide toggle the panel, and one
 * Configure method picks one of six team outcomes (team one or two wins, or a draw, seen from
 * either team) or the free-for-all screen. Each Configure call first resets the shared text
 * objects through DisableAll and then turns on only the headings and stat lines for its case.
 * Stats come from the local player's Photon properties and the team scores in RoomMultiplayerMenu.
 * Show and the Configure methods do not depend on each other, so either can run first; the panel
 * keeps no state besides its object references.
 */
using UnityEngine;

/// <summary>
/// End-of-match panel; each Configure method first hides everything, then shows one result and
/// updates the local account's game counts.
/// </summary>
public class InGameWinScreen : MonoBehaviour
{
    public Transform MyTransform;
    /// <summary>
    /// The team A objects belong to team one and the team B objects to team two, as the Configure
    /// methods pair them; the main objects hold the heading for the local player's own result.
    /// </summary>
    public GameObject teamAVictoryTextObj, teamADeafeatTextObj, teamADrawTextObj, mainVictoryTextObj, mainDeafeatTextObj, mainDrawTextObj,
        teamBVictoryTextObj, teamBDeafeatTextObj, teamBDrawTextObj, killsIfOnTeamAText, deathsIfOnTeamAText, totalTeamAKills, killsIfOnTeamBText, deathsIfOnTeamBText, totalTeamBKills, teamBIcon, teamZombieIcon, ffaWinScreen, ffaBestPlayerText, ffaKillsText, ffaDeathsText, ffaWin, ffaLoose, teamA, teamB, main, iconTeamZombies,popupSaved;


    /// <summary>
    /// Reports activeInHierarchy, which is false while any parent is inactive, even right after
    /// Show has activated this object.
    /// </summary>
    public bool ActiveInHierarchy()
    {
        return gameObject.activeInHierarchy;
    }
    /// <summary>
    /// Reads the mode from RoomMultiplayerMenu, not from the room properties. Nothing in this class
    /// turns teamBIcon back on or hides teamZombieIcon, so once swapped the zombie icon stays for
    /// the life of this object.
    /// </summary>
    public void Show()
    {
        gameObject.SetActive(true);
        // In Zombies mode the second team's icon is replaced by the zombie icon.
        if (RoomMultiplayerMenu.instance.gameMode == "Zombies")
        {
            teamBIcon.SetActive(false);
            teamZombieIcon.SetActive(true);
        }
    }
    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// A Configure method may run after another one has already turned lines on, so every outcome
    /// text and stat line is switched off first. Only the objects the calling method enables stay
    /// visible.
    /// </summary>
    void DisableAll()
    {
        teamAVictoryTextObj.SetActive(false);
        teamADeafeatTextObj.SetActive(false);
        teamADrawTextObj.SetActive(false);
        mainVictoryTextObj.SetActive(false);
        mainDeafeatTextObj.SetActive(false);
        mainDrawTextObj.SetActive(false);
        teamBVictoryTextObj.SetActive(false);
        teamBDeafeatTextObj.SetActive(false);
        teamBDrawTextObj.SetActive(false);
        killsIfOnTeamAText.SetActive(false);
        deathsIfOnTeamAText.SetActive(false);
        totalTeamAKills.SetActive(false);
        killsIfOnTeamBText.SetActive(false);
        deathsIfOnTeamBText.SetActive(false);
        totalTeamBKills.SetActive(false);
        // DisableAll leaves teamA, teamB, main and the ffa win and loose objects as they were;
        // only the FFA method hides or sets them.
        ffaWinScreen.SetActive(false);
    }

    /// <summary>
    /// Local player won on team one: the main heading shows victory, team A victory and team B
    /// defeat. The stats go in the team A column.
    /// </summary>
    public void ConfigureTeamOneVictoryAndCurrentPlayerOnTeamOne()
    {
        DisableAll();
        // In TDM the zombie team icon is hidden, since only regular teams take part there.
        if ((string)PhotonNetwork.room.customProperties["GameMode"] == "TDM")
        {
            // Outside TDM this icon keeps its current state, and no method here shows it again.
            iconTeamZombies.SetActive(false);
        }

        mainVictoryTextObj.SetActive(true);
        teamAVictoryTextObj.SetActive(true);
        teamBDeafeatTextObj.SetActive(true);
        killsIfOnTeamAText.SetActive(true);
        // Kills and Deaths come from the local player's Photon properties; a missing key prints as
        // empty text, with no error.
        killsIfOnTeamAText.GetComponent<UnityEngine.UI.Text>().text = "Kills: " + PhotonNetwork.player.customProperties["Kills"];
        deathsIfOnTeamAText.SetActive(true);
        deathsIfOnTeamAText.GetComponent<UnityEngine.UI.Text>().text = "Deaths " + PhotonNetwork.player.customProperties["Deaths"];
        totalTeamAKills.SetActive(true);
        // The team A total is team1Score and the team B total is team2Score; with scores 12 and 9,
        // team A reads "Total team Kills: 12".
        totalTeamAKills.GetComponent<UnityEngine.UI.Text>().text = "Total team Kills: " + RoomMultiplayerMenu.instance.team1Score;
        totalTeamBKills.SetActive(true);
        totalTeamBKills.GetComponent<UnityEngine.UI.Text>().text = "Total team Kills: " + RoomMultiplayerMenu.instance.team2Score;

        // Increments the local account's games played and won; calling a Configure method twice
        // counts the game twice.
        Authentication.instance.MyAccount.gamesPlayed++;
        Authentication.instance.MyAccount.gamesWon++;
    }

    /// <summary>
    /// Same team headings as team one's win, but the local player is on the losing side, so the
    /// main heading shows defeat and the stats fill the team B column.
    /// </summary>
    public void ConfigureTeamOneVictoryAndCurrentPlayerOnTeamTwo()
    {
        DisableAll();
        // Reads the room's custom properties, so this and every team Configure method needs
        // PhotonNetwork.room to be set.
        if ((string)PhotonNetwork.room.customProperties["GameMode"] == "TDM")
        {
            iconTeamZombies.SetActive(false);
        }

        mainDeafeatTextObj.SetActive(true);
        teamAVictoryTextObj.SetActive(true);
        teamBDeafeatTextObj.SetActive(true);
        killsIfOnTeamBText.SetActive(true);
        killsIfOnTeamBText.GetComponent<UnityEngine.UI.Text>().text = "Kills: " + PhotonNetwork.player.customProperties["Kills"];
        deathsIfOnTeamBText.SetActive(true);
        deathsIfOnTeamBText.GetComponent<UnityEngine.UI.Text>().text = "Deaths " + PhotonNetwork.player.customProperties["Deaths"];
        totalTeamAKills.SetActive(true);
        totalTeamAKills.GetComponent<UnityEngine.UI.Text>().text = "Total team Kills: " + RoomMultiplayerMenu.instance.team1Score;
        totalTeamBKills.SetActive(true);
        totalTeamBKills.GetComponent<UnityEngine.UI.Text>().text = "Total team Kills: " + RoomMultiplayerMenu.instance.team2Score;

        // A loss adds to games played only.
        Authentication.instance.MyAccount.gamesPlayed++;
    }

    /// <summary>
    /// Team two won while the local player is on team one. The main heading shows defeat and the
    /// stats go in the team A column.
    /// </summary>
    public void ConfigureTeamTwoVictoryAndCurrentPlayerOnTeamOne()
    {
        DisableAll();
        if ((string)PhotonNetwork.room.customProperties["GameMode"] == "TDM")
        {
            iconTeamZombies.SetActive(false);
        }

        mainDeafeatTextObj.SetActive(true);
        teamADeafeatTextObj.SetActive(true);
        teamBVictoryTextObj.SetActive(true);
        killsIfOnTeamAText.SetActive(true);
        killsIfOnTeamAText.GetComponent<UnityEngine.UI.Text>().text = "Kills: " + PhotonNetwork.player.customProperties["Kills"];
        deathsIfOnTeamAText.SetActive(true);
        deathsIfOnTeamAText.GetComponent<UnityEngine.UI.Text>().text = "Deaths " + PhotonNetwork.player.customProperties["Deaths"];
        totalTeamAKills.SetActive(true);
        totalTeamAKills.GetComponent<UnityEngine.UI.Text>().text = "Total team Kills: " + RoomMultiplayerMenu.instance.team1Score;
        totalTeamBKills.SetActive(true);
        totalTeamBKills.GetComponent<UnityEngine.UI.Text>().text = "Total team Kills: " + RoomMultiplayerMenu.instance.team2Score;

        Authentication.instance.MyAccount.gamesPlayed++;
    }

    /// <summary>
    /// Team two won and the local player is on it, so the main heading shows victory and the game
    /// counts as played and won.
    /// </summary>
    public void ConfigureTeamTwoVictoryAndCurrentPlayerOnTeamTwo()
    {
        DisableAll();
        if ((string)PhotonNetwork.room.customProperties["GameMode"] == "TDM")
        {
            iconTeamZombies.SetActive(false);
        }

        mainVictoryTextObj.SetActive(true);
        teamADeafeatTextObj.SetActive(true);
        teamBVictoryTextObj.SetActive(true);
        // A team two player's stats go in the team B column, while both team totals are always
        // shown.
        killsIfOnTeamBText.SetActive(true);
        killsIfOnTeamBText.GetComponent<UnityEngine.UI.Text>().text = "Kills: " + PhotonNetwork.player.customProperties["Kills"];
        deathsIfOnTeamBText.SetActive(true);
        deathsIfOnTeamBText.GetComponent<UnityEngine.UI.Text>().text = "Deaths " + PhotonNetwork.player.customProperties["Deaths"];
        totalTeamAKills.SetActive(true);
        totalTeamAKills.GetComponent<UnityEngine.UI.Text>().text = "Total team Kills: " + RoomMultiplayerMenu.instance.team1Score;
        totalTeamBKills.SetActive(true);
        totalTeamBKills.GetComponent<UnityEngine.UI.Text>().text = "Total team Kills: " + RoomMultiplayerMenu.instance.team2Score;

        Authentication.instance.MyAccount.gamesPlayed++;
        Authentication.instance.MyAccount.gamesWon++;
    }

    /// <summary>
    /// A draw shows the draw text on the main heading and on both team headings, and the local
    /// stats go in the team A column.
    /// </summary>
    public void ConfigureDrawAndCurrentPlayerOnTeamOne()
    {
        DisableAll();
        if ((string)PhotonNetwork.room.customProperties["GameMode"] == "TDM")
        {
            iconTeamZombies.SetActive(false);
        }

        // A draw leaves gamesPlayed and gamesWon unchanged.
        teamADrawTextObj.SetActive(true);
        teamBDrawTextObj.SetActive(true);
        mainDrawTextObj.SetActive(true);
        killsIfOnTeamAText.SetActive(true);
        killsIfOnTeamAText.GetComponent<UnityEngine.UI.Text>().text = "Kills: " + PhotonNetwork.player.customProperties["Kills"];
        deathsIfOnTeamAText.SetActive(true);
        deathsIfOnTeamAText.GetComponent<UnityEngine.UI.Text>().text = "Deaths " + PhotonNetwork.player.customProperties["Deaths"];
        totalTeamAKills.SetActive(true);
        totalTeamAKills.GetComponent<UnityEngine.UI.Text>().text = "Total team Kills: " + RoomMultiplayerMenu.instance.team1Score;
        totalTeamBKills.SetActive(true);
        totalTeamBKills.GetComponent<UnityEngine.UI.Text>().text = "Total team Kills: " + RoomMultiplayerMenu.instance.team2Score;
    }

    /// <summary>
    /// Same as the team one draw, except the local stats fill the team B column.
    /// </summary>
    public void ConfigureDrawAndCurrentPlayerOnTeamTwo()
    {
        DisableAll();
        if ((string)PhotonNetwork.room.customProperties["GameMode"] == "TDM")
        {
            iconTeamZombies.SetActive(false);
        }

        teamADrawTextObj.SetActive(true);
        teamBDrawTextObj.SetActive(true);
        mainDrawTextObj.SetActive(true);
        killsIfOnTeamBText.SetActive(true);
        killsIfOnTeamBText.GetComponent<UnityEngine.UI.Text>().text = "Kills: " + PhotonNetwork.player.customProperties["Kills"];
        deathsIfOnTeamBText.SetActive(true);
        deathsIfOnTeamBText.GetComponent<UnityEngine.UI.Text>().text = "Deaths " + PhotonNetwork.player.customProperties["Deaths"];
        totalTeamAKills.SetActive(true);
        totalTeamAKills.GetComponent<UnityEngine.UI.Text>().text = "Total team Kills: " + RoomMultiplayerMenu.instance.team1Score;
        totalTeamBKills.SetActive(true);
        totalTeamBKills.GetComponent<UnityEngine.UI.Text>().text = "Total team Kills: " + RoomMultiplayerMenu.instance.team2Score;
    }

    /// <summary>
    /// Free-for-all layout. Besides the shared reset, it hides the teamA, teamB and main groups,
    /// which no team method shows again.
    /// </summary>
    public void ConfigureFFAWinScreen()
    {
        DisableAll();
        teamA.SetActive(false);
        teamB.SetActive(false);
        main.SetActive(false);
        ffaWinScreen.SetActive(true);
        // The winner is matched by player name, so two players with the same name would both see a
        // win.
        if(RoomMultiplayerMenu.instance.leadingPlayer == PhotonNetwork.player.name)
        {
            ffaWin.SetActive(true);
            ffaLoose.SetActive(false);

            Authentication.instance.MyAccount.gamesPlayed++;
            Authentication.instance.MyAccount.gamesWon++;
        }

        else
        {
            Authentication.instance.MyAccount.gamesPlayed++;
            ffaWin.SetActive(false);
            ffaLoose.SetActive(true);
        }
           


        // Here ToString is called directly, so a missing Kills or Deaths property throws instead
        // of showing empty text.
        ffaKillsText.GetComponent<UnityEngine.UI.Text>().text = PhotonNetwork.player.customProperties["Kills"].ToString();
        ffaDeathsText.GetComponent<UnityEngine.UI.Text>().text = PhotonNetwork.player.customProperties["Deaths"].ToString();
        // The heading takes leadingPlayer as it is; a leader named P1 gives "Player P1 won!".
        ffaBestPlayerText.GetComponent<UnityEngine.UI.Text>().text = "Player " + RoomMultiplayerMenu.instance.leadingPlayer + " won!";
    }
}
