using UnityEngine;
using DalvoMex.Utilities.Unity.Singleton;

/// <summary>
/// Adds kills, and a death when the game is lost, to the profile and stores them in PlayerPrefs
/// each time the screen is enabled.
/// </summary>
public class SingleplayerWinScreen : Singleton<SingleplayerWinScreen>
{
    public GameObject winIon, looseIcon, killsText, bestTimeText, submitScoreLoginObj, submittedPopup;

    void OnEnable()
    {
        // Runs on every enable, so showing the screen twice counts the same match twice.
        SubmitScore();
    }

    public void SubmitScore()
    {
        if(ConnectMenu.instance.enemyType == "Zombies")
        {
            // Kills are the number spawned minus those still alive, for example 30 spawned and 4
            // alive gives 26.
            Authentication.instance.MyAccount.KillZombieSp += AiSpawner.Instance.aiSpawned - AiSpawner.Instance.aiAlive.Count;
        }
        else
        {
            Authentication.instance.MyAccount.KillSoldierSp += AiSpawner.Instance.aiSpawned - AiSpawner.Instance.aiAlive.Count;
        }

        if(!SinglePlayerGameManager.Instance.wonGame)
        {
            Authentication.instance.MyAccount.TotalDeathSp++;
        }

        PlayerPrefs.SetInt("KillZombie", Authentication.instance.MyAccount.KillZombieSp);
        PlayerPrefs.SetInt("KillSoldier", Authentication.instance.MyAccount.KillSoldierSp);
        PlayerPrefs.SetInt("Deaths", Authentication.instance.MyAccount.TotalDeathSp);
    }
}
