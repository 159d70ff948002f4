// Stand-in for the store asset's helicopter rotor controller: spins its rotor at RotarSpeed
// (degrees a second) around the rotor's own axis.
using UnityEngine;

public class RotorController : MonoBehaviour
{
	public float RotarSpeed;

	public Vector3 axis = Vector3.up;

	void Update()
	{
		transform.Rotate(axis * RotarSpeed * Time.deltaTime);
	}
}
