using UnityEngine;


public class ReloadingSpriteBehaviour : MonoBehaviour {

	// Update is called once per frame
	void Update () {
		transform.Rotate( 1*Vector3.forward );
	}
}
