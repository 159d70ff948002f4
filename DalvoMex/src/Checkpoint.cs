/*
 * Raises CheckpointActivated whenever any collider enters this object's trigger; nothing happens
 * without subscribers.
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour {

	public System.Action CheckpointActivated;

	void Start () {
	
	}
	
	void Update () {
	
	}

	void OnTriggerEnter()
	{
		if (CheckpointActivated != null)
			CheckpointActivated();
	}
}
