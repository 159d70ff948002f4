/*
 * Counts down whole seconds on the attached Text each time the object is enabled, then deactivates
 * the object; disabling it early stops the countdown.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class Timer : MonoBehaviour {

	Text text;

	public int timeToStartAt = 10;

	// Use this for initialization
	void Awake () {
		text = GetComponent<Text> ();
	}
	
	void OnEnable()
	{
		StartCoroutine(timerBegin(timeToStartAt));
	}
	void OnDisable()
	{
		StopAllCoroutines ();

	}

	IEnumerator timerBegin(int time)
	{
		for (int i = 0; i < time; i += 1) {
			// With time 3 this shows 3, 2, 1; zero is never shown.
			int secondsRemaining = time - i;
			text.text = secondsRemaining.ToString ();
			yield return new WaitForSeconds (1.0f);
		}

		gameObject.SetActive (false);
	}
}
