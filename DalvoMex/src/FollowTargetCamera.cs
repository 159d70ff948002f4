/*
 * Eases this transform toward the target's position and a level, yaw-only heading on each physics
 * step.
 */
using UnityEngine;

public class FollowTargetCamera : MonoBehaviour 
{
	public Transform Target;
	public float PositionFolowForce = 5.0f;
	public float RotationFolowForce = 5.0f;
	
	void Start () {
	
	}

	void FixedUpdate () {

		Vector3 flatForward = Vector3.forward;
		Vector3 dir = Target.rotation * Vector3.forward;
		dir.y = 0;
		// A target facing straight up or down flattens to zero, so world forward is kept.
		if (dir.magnitude > 0.0)
		{
			flatForward = dir / dir.magnitude;
		}

		// Factor is force times deltaTime, e.g. 5 * 0.02 = 0.1, closing a tenth of the gap per
		// step.
		transform.position = Vector3.Lerp(transform.position, Target.position, PositionFolowForce * Time.deltaTime);
		transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(flatForward), RotationFolowForce * Time.deltaTime);
	}
}
