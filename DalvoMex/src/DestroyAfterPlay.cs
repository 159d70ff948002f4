/*
 * Destroys its game object once the AudioSource clip's length has elapsed.
 */
using UnityEngine;
using System.Collections;

public class DestroyAfterPlay : MonoBehaviour {

	private AudioSource source;

	// Use this for initialization
	void Start () {
		source = GetComponent<AudioSource>();
		// Adds 0.1 s so the clip finishes first.
		StartCoroutine( Die(source.clip.length+0.1f));
	}

	IEnumerator Die(float time)
	{
		yield return new WaitForSeconds(time);
		Destroy(gameObject);
	}
}
