// Stand-in for the store asset's tank controller (RTCTankController): only the track wheel
// rotations that VehicleBehaviour sends to the other clients.
using UnityEngine;

public class RTCTankController : MonoBehaviour
{
	/// <summary>
	/// Rotation of each wheel of the left and right tracks; the same length on every client.
	/// </summary>
	public float[] rotationValueL = new float[0];
	public float[] rotationValueR = new float[0];
}
