/*
 * Turns this object toward the target after the frame's Update calls, either eased or snapped; a
 * null target leaves it unchanged.
 */
using UnityEngine;

public class LookAtTargetController : MonoBehaviour {

	public Transform Target;
	public bool smooth = true;
	public float damping = 6.0f;
	
	void Start () 
	{
	
	}

	void LateUpdate () 
	{
		if (Target != null) 
		{
			if(smooth)
			{
				Quaternion rotation = Quaternion.LookRotation(Target.position - transform.position);
				// Slerp factor deltaTime * damping, e.g. 0.016 * 6 ≈ 0.1 of the remaining angle
				// per frame.
				transform.rotation = Quaternion.Slerp(transform.rotation, rotation, Time.deltaTime * damping);
			}
			else
			{
				transform.LookAt(Target);
			}
		}
	}
}
