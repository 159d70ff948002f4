/*
 * Holds the text and image references for one scoreboard row and resets its local scale to 1 every
 * frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScorePlayerSlot : MonoBehaviour {
    public Text Playername;
    public Text Kills;
    public Text Deaths;
    public Text Ping;
    public Image RankSprite;

    void LateUpdate()
    {
        transform.localScale = new Vector3(1, 1, 1);
    }
}
