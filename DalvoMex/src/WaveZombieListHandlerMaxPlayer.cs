/*
 * Steps through a fixed list of player counts for a menu, showing the chosen value in text and
 * writing it to ConnectMenu.instance.maxPlayers.
 */
using UnityEngine;
using UnityEngine.UI;

public class WaveZombieListHandlerMaxPlayer : MonoBehaviour
{

    public Text text;
    public int[] numbers;
    int index;
    public int startIndex = -1;

    void Awake()
    {
        // A startIndex of -1 means start at the first entry, since index defaults to 0.
        if(startIndex == -1)
        {
            if (numbers.Length != 0)
                text.text = numbers[0].ToString();
            else
                text.text = string.Empty;
        }
        else
        {
            index = startIndex;
            text.text = numbers[index].ToString();
        }
        if (numbers.Length != 0)
            ConnectMenu.instance.maxPlayers = numbers[index];
    }

    void OnEnable()
    {
        if (numbers.Length == 0)
            return;
        text.text = numbers[index].ToString();
        ConnectMenu.instance.maxPlayers = numbers[index];
    }

    public void Next()
    {
        // Stops at the last entry instead of wrapping.
        if (index != numbers.Length - 1)
        {
            index++;
            text.text = numbers[index].ToString();
            ConnectMenu.instance.maxPlayers = numbers[index];
        }
    }

    public void Previous()
    {
        // Stops at the first entry instead of wrapping.
        if (index != 0 && index != numbers.Length)
        {
            index--;
            text.text = numbers[index].ToString();
            ConnectMenu.instance.maxPlayers = numbers[index];
        }
    }
}
