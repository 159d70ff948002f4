/*
 * Exposes a static instance holding a popup and an integer version.
 */
using UnityEngine;
using UnityEngine.UI;

public class VersionChecker: MonoBehaviour {

	public static VersionChecker instance;
	public GameObject popup;
	public int currentVersion = 1;

	void Awake(){
		instance = this;
	}


}
