using UnityEngine;
using UnityEngine.UI;

public class ScoreboardDM : MonoBehaviour {
    public GameObject ScorePlayerSlot;
    public Transform ScrollContent;

    public void AddPlayerSlot(PlayerData pd)
    {
        GameObject slot = GameObject.Instantiate(ScorePlayerSlot, Vector3.zero, Quaternion.identity);
        ScorePlayerSlot spS = slot.GetComponent<ScorePlayerSlot>();
        slot.transform.SetParent(ScrollContent);
        slot.transform.SetAsLastSibling();
        spS.Playername.text = pd.name;
        spS.Kills.text = pd.kills.ToString();
        spS.Deaths.text = pd.deaths.ToString();
        spS.Ping.text = pd.ping.ToString() + "ms";
        spS.RankSprite.sprite = GameResources.instance.GetRankSpriteByLevel(pd.level);

        pd.scorePlayerSlot = spS;
    }
}
