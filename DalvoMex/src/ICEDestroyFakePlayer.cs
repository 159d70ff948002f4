/*
 * Destroys its own GameObject as soon as it awakes.
 */
using UnityEngine;

public class ICEDestroyFakePlayer : MonoBehaviour {

	void Awake ()
    {
        Destroy(gameObject);
	}
}
