/*
 * Marks objects that keep nearby idle scanners awake; its methods are empty.
 */
using UnityEngine;

public class IdleProxymityScannerTarget : MonoBehaviour {
	void Start () {
	}
	
	void Update () {
	}
}
