/*
 * Steps one ConnectMenu setting through its list of options and shows the chosen value. RoundTime
 * moves the roundDuration index over timeOptions, and any other type moves maxPlayers over
 * maxPlayersOptions. Next and Previous keep the index inside the list and then call Feed, which
 * OnEnable also runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class IntegerSettingController : MonoBehaviour
{
    public SettingType type;
    public Text text;
    
    void OnEnable()
    {
        Feed();
    }

    public void Next()
    {
        if (type == SettingType.RoundTime)
        {
            // For example, with 4 options the index stops at 3, and Next at 3 leaves it there.
            if (ConnectMenu.instance.roundDuration + 1 <= ConnectMenu.instance.timeOptions.Count - 1)
            {
                ConnectMenu.instance.roundDuration++;
            }
        }
        else
        {
            if (ConnectMenu.instance.maxPlayers + 1 <= ConnectMenu.instance.maxPlayersOptions.Count - 1)
            {
                ConnectMenu.instance.maxPlayers++;
            }
        }
        Feed();
    }

    public void Previous()
    {
        if (type == SettingType.RoundTime)
        {
            if (ConnectMenu.instance.roundDuration - 1 >= 0)
            {
                ConnectMenu.instance.roundDuration--;
            }
        }
        else
        {
            if (ConnectMenu.instance.maxPlayers - 1 >= 0)
            {
                ConnectMenu.instance.maxPlayers--;
            }
        }
        Feed();
    }

    public void Feed()
    {
        if (type == SettingType.RoundTime)
        {
            text.text = ConnectMenu.instance.timeOptions[ConnectMenu.instance.roundDuration].ToString();
        }
        else
        {
            // If maxPlayers falls outside the list, the catch resets it to 0 and shows the first
            // option. With an empty list, the second lookup throws as well.
            try
            {
                text.text = ConnectMenu.instance.maxPlayersOptions[ConnectMenu.instance.maxPlayers].ToString();
            }
            catch
            {
                ConnectMenu.instance.maxPlayers = 0;
                text.text = ConnectMenu.instance.maxPlayersOptions[ConnectMenu.instance.maxPlayers].ToString();
            }
        }
    }
}
