/*
 * Single-list scoreboard: every player's row goes into one scroll content regardless of team. Rows
 * are filled with the same fields as ScoreBoard, and the slot is stored back on the PlayerData.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreboardDM : MonoBehaviour {
    public GameObject ScorePlayerSlot;
    public Transform ScrollContent;

    public void AddPlayerSlot(PlayerData pd)
    {
        GameObject slot = GameObject.Instantiate(ScorePlayerSlot, Vector3.zero, Quaternion.identity);
        ScorePlayerSlot playerSlot = slot.GetComponent<ScorePlayerSlot>();
        slot.transform.SetParent(ScrollContent);
        slot.transform.SetAsLastSibling();
        playerSlot.Playername.text = pd.name;
        playerSlot.Kills.text = pd.kills.ToString();
        playerSlot.Deaths.text = pd.deaths.ToString();
        playerSlot.Ping.text = pd.ping.ToString() + "ms";
        playerSlot.RankSprite.sprite = GameResources.instance.GetRankSpriteByLevel(pd.level);

        // The PlayerData keeps this slot reference after the row is built.
        pd.scorePlayerSlot = playerSlot;
    }
}
