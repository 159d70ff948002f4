/*
 * Shows a timed popup message through a static instance and hides it once its timer reaches the
 * given duration. It can also notify the caller through an OnPopupHidden message.
 */
using UnityEngine;
using UnityEngine.UI;
public class Feedback : MonoBehaviour {

	public static Feedback instance;

	public GameObject FeedbackObj;
	public GameObject Loading;
	public Text FeedbackText;
	[HideInInspector]
	public float timer;
	[HideInInspector]
	public float hideAt;
	public MonoBehaviour LastEventListener;

	void Awake(){
		instance = this;
		// Keeps the whole root hierarchy across scene loads, not just this object.
		DontDestroyOnLoad(gameObject.transform.root.gameObject);
	}

	void Update(){
		GetComponent<Canvas>().sortingOrder = 2;

		if (FeedbackObj.activeInHierarchy) {
			timer += Time.deltaTime;

			if (timer >= hideAt) {
				FeedbackObj.SetActive (false);
				// Only the three-argument ShowPopup sets a listener, and it is cleared after one
				// notification.
				if (LastEventListener != null) {
					LastEventListener.SendMessage ("OnPopupHidden");
					LastEventListener = null;
				}
			}
		}
	}
	public static void ShowPopup(string msg,float duration){

		instance.FeedbackObj.SetActive (true);
		instance.FeedbackText.text = msg;
		instance.timer = 0;
		instance.hideAt = duration;
		instance.LastEventListener = null;
	}
	public static void ShowPopup(string msg,float duration, MonoBehaviour origin){

		instance.FeedbackObj.SetActive (true);
		instance.FeedbackText.text = msg;
		instance.timer = 0;
		instance.hideAt = duration;
		instance.LastEventListener = origin;
	}
	/// <summary>
	/// Hides without sending OnPopupHidden, so any listener stays set until the next ShowPopup.
	/// </summary>
	public static void ClosePopup(){
		instance.FeedbackObj.SetActive (false);
	}
}
