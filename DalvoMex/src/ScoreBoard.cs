/*
 * Builds team scoreboard rows. AddPlayerSlot creates a slot, places it under team A's content when
 * the player's team name matches RoomMultiplayerMenu's team_1, and under team B for any other
 * name. It then fills name, kills, deaths, ping and rank sprite, and keeps a reference to the slot
 * on the PlayerData.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreBoard : MonoBehaviour {
    public Text TeamAName;
    public Text TeamBName;
    public GameObject ScorePlayerSlot;
    public Transform TeamAContent;
    public Transform TeamBContent;

    public void AddPlayerSlot(PlayerData pd)
    {
        GameObject slot = GameObject.Instantiate(ScorePlayerSlot, Vector3.zero, Quaternion.identity);
        ScorePlayerSlot playerSlot = slot.GetComponent<ScorePlayerSlot>();
        if (pd.teamName == RoomMultiplayerMenu.instance.team_1.teamName)
        {
            slot.transform.SetParent(TeamAContent);
        }else
        {
            slot.transform.SetParent(TeamBContent);
        }

        slot.transform.SetAsLastSibling();
        playerSlot.Playername.text = pd.name;
        playerSlot.Kills.text = pd.kills.ToString();
        playerSlot.Deaths.text = pd.deaths.ToString();
        // Ping is shown with an "ms" suffix: 42 becomes "42ms".
        playerSlot.Ping.text = pd.ping.ToString() + "ms";
        playerSlot.RankSprite.sprite = GameResources.instance.GetRankSpriteByLevel(pd.level);

        pd.scorePlayerSlot = playerSlot;
    }
}
