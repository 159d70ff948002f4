// Stand-in for the store asset's tank controller (RTCTankController): on the driver's own client it
// drives the tank from the movement keys in a plain way (throttle along its forward, turning on its
// tracks) and turns the wheels of the left and right tracks, whose values VehicleBehaviour sends to
// the other clients.
using UnityEngine;

public class RTCTankController : MonoBehaviour
{
	/// <summary>
	/// Rotation (degrees) of each wheel of the left and right tracks; the same length on every client.
	/// </summary>
	public float[] rotationValueL = new float[4];
	public float[] rotationValueR = new float[4];

	public float maxSpeed = 10f;
	public float acceleration = 5f;
	public float turnSpeed = 40f;
	public float trackWidth = 3f;
	public float wheelRadius = 0.4f;
	public float speed;

	Rigidbody body;
	VehicleBehaviour vehicle;

	void Awake()
	{
		body = GetComponent<Rigidbody>();
		vehicle = GetComponent<VehicleBehaviour>();
	}

	void FixedUpdate()
	{
		if (vehicle && !RCCCarControllerV2.DrivenHere(vehicle, vehicle.IsBeingDriven, vehicle.PlayerInside, vehicle.singleplayer))
		{
			// Nobody drives it here: it stops where it is.
			if (speed != 0)
			{
				speed = 0;
				if (body && !body.isKinematic)
					body.velocity = Vector3.zero;
			}
			return;
		}

		float dt = Time.fixedDeltaTime;
		float throttle = CFInput.GetAxis("Vertical");
		float steer = CFInput.GetAxis("Horizontal");
		speed = Mathf.MoveTowards(speed, throttle * maxSpeed, acceleration * dt);
		float turn = steer * turnSpeed * dt;
		transform.Rotate(0, turn, 0);

		Vector3 move = transform.forward * speed;
		if (body && !body.isKinematic)
			body.velocity = new Vector3(move.x, body.velocity.y, move.z);
		else
			transform.position += move * dt;

		// Each track rolls its own distance: the outer one further in a turn.
		float side = turn * Mathf.Deg2Rad * trackWidth / 2;
		Roll(rotationValueL, speed * dt + side);
		Roll(rotationValueR, speed * dt - side);
	}

	void Roll(float[] wheels, float distance)
	{
		for (int i = 0; i < wheels.Length; i++)
			wheels[i] = Mathf.Repeat(wheels[i] + distance / wheelRadius * Mathf.Rad2Deg, 360f);
	}
}
