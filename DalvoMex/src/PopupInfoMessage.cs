/*
 * ShowMessage puts coloured text on screen for half a second. Update counts the timer down and
 * blanks the text on every frame once it reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupInfoMessage : MonoBehaviour {
    public static PopupInfoMessage instance;
    private float timer;
    void Awake()
    {
        instance = this;
    }

    void Update()
    {
        timer -= Time.deltaTime;

        if(timer <= 0)
        {
            GetComponent<Text>().text = string.Empty;
        }
    }

    public void ShowMessage(string msg, Color color)
    {
        timer = 0.5f;
        GetComponent<Text>().text = msg;
        GetComponent<Text>().color = color;
    }
}
