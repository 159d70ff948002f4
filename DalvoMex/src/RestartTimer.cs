/*
 * Counts down once per second on a text label each time the object is enabled.
 */
using UnityEngine;
using System.Collections;

public class RestartTimer : MonoBehaviour {

    public UnityEngine.UI.Text timer;
    public int timeToStartAt;

    void OnEnable()
    {
        StartCoroutine(timerBegin(timeToStartAt));
    }

    IEnumerator timerBegin(int time)
    {
        for (int i = 0; i < time; i++)
        {
            // With timeToStartAt 12 the label reads 00:12, 00:11 and so on down to 00:02, then
            // Restarting... for the last second. Single digits get a leading zero.
            int secondsRemaining = time - i;
            if (secondsRemaining < 10)
                timer.text = "00:0" + secondsRemaining;
            else
                timer.text = "00:" + secondsRemaining;

            if (secondsRemaining == 1)
                timer.text = "Restarting...";
            yield return new WaitForSeconds(1);
        }
    }
}
