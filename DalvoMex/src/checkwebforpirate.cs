/*
 * Sets static SuperWeapons to 1 when the page URL contains the given substring, otherwise 0.
 */
using UnityEngine;

public class checkwebforpirate : MonoBehaviour {

	public static int SuperWeapons = 1;

	// Use this for initialization
	void Start () {
		if (Application.absoluteURL.IndexOf ("dorvarix") > -1) {
			SuperWeapons=1;
		} else {
			SuperWeapons=0;
		}
	}
	
	void OnGUI () {
	}
}
