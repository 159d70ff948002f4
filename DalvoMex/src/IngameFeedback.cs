/*
 * Shows a timed feedback message through one static instance. Update counts timer down and hides
 * image, text and count when it runs out; CloseFeedback ends it on the next frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class IngameFeedback : MonoBehaviour
{
    public static IngameFeedback instance;
    public Image image;
    public Text text;
    private float timer;
    private bool withCount;
    private int lastCountValue;
    public bool IsOpened = true;
    public Text count;

    void Awake()
    {
        instance = this;
    }

	// Update is called once per frame
	void Update ()
    {
		if(IsOpened)
        {
            timer -= Time.deltaTime;
            if (timer <= 0)
            {
                image.enabled = false;
                text.enabled = false;
                count.enabled = false;
                timer = 0;
                IsOpened = false;
            }
            else
            {
                // The count is redrawn only when the floored timer falls, so 3.5 seconds shows 3,
                // 2, 1, then 0 until hiding.
                if (withCount && Mathf.FloorToInt(timer) < lastCountValue)
                    SetCountText();
            }
        }
	}

    public void ShowFeedback(string msg, float duration)
    {
        withCount = false;
        timer = duration;
        IsOpened = true;
        text.text = msg;
        image.enabled = text.enabled = true;
        count.enabled = false;
    }

    public void ShowFeedbackWithCounting(string msg, float duration)
    {
        withCount = true;
        timer = duration;
        IsOpened = true;
        text.text = msg;
        image.enabled = text.enabled = count.enabled = true;
        SetCountText();
    }

    public void CloseFeedback()
    {
        timer = 0;
    }

    private void SetCountText()
    {
        // Remembers the shown value so Update can detect the next whole-second drop.
        lastCountValue = Mathf.FloorToInt(timer);
        count.text = string.Format("{0}", lastCountValue);
    }
}
