// Stand-in for the store asset's car controller (RCCCarControllerV2): while its engine runs it
// drives the car from the movement keys on the driver's own client, in a plain way (no wheel
// physics): throttle and brake along the car's forward, steering turns it.
using UnityEngine;

public class RCCCarControllerV2 : MonoBehaviour
{
	public Transform FrontLeftWheelTransform;
	public Transform FrontRightWheelTransform;
	public Transform RearLeftWheelTransform;
	public Transform RearRightWheelTransform;

	/// <summary>
	/// Parent of the car's audio sources (RCCCreateAudioSource puts new ones under the child
	/// named "All Audio Sources").
	/// </summary>
	public GameObject allAudioSources;

	public float maxSpeed = 20f;
	public float maxReverseSpeed = 8f;
	public float acceleration = 8f;
	public float brakeDeceleration = 16f;
	public float steerSpeed = 60f;

	public bool engineRunning;
	public float speed;

	Rigidbody body;
	VehicleBehaviour vehicle;

	void Awake()
	{
		body = GetComponent<Rigidbody>();
		vehicle = GetComponent<VehicleBehaviour>();

		if (!allAudioSources)
		{
			Transform found = transform.Find("All Audio Sources");
			if (found)
			{
				allAudioSources = found.gameObject;
			}
			else
			{
				allAudioSources = new GameObject("All Audio Sources");
				allAudioSources.transform.SetParent(transform, false);
			}
		}
	}

	public void StartEngine()
	{
		engineRunning = true;
	}

	public void KillEngine()
	{
		engineRunning = false;
		speed = 0;
		if (body && !body.isKinematic)
			body.velocity = new Vector3(0, body.velocity.y, 0);
	}

	/// <summary>
	/// Only the client that drives the vehicle moves it; the others follow the synced pose. The one
	/// check of the car, tank and helicopter controllers, given the vehicle's game behaviour (each
	/// caller lets a controller without one drive itself).
	/// </summary>
	internal static bool DrivenHere(Photon.MonoBehaviour vehicle, bool isBeingDriven, GameObject playerInside, bool singleplayer)
	{
		if (!isBeingDriven || !playerInside)
			return false;
		if (singleplayer)
			return true;
		return vehicle.photonView.isMine && RoomMultiplayerMenu.instance && playerInside == RoomMultiplayerMenu.instance.Player;
	}

	void FixedUpdate()
	{
		if (!engineRunning || (vehicle && !DrivenHere(vehicle, vehicle.IsBeingDriven, vehicle.PlayerInside, vehicle.singleplayer)))
			return;

		float dt = Time.fixedDeltaTime;
		float throttle = CFInput.GetAxis("Vertical");
		float steer = CFInput.GetAxis("Horizontal");

		if (throttle > 0)
			speed += (speed < 0 ? brakeDeceleration : acceleration) * throttle * dt;
		else if (throttle < 0)
			speed += (speed > 0 ? brakeDeceleration : acceleration) * throttle * dt;
		else
			speed = Mathf.MoveTowards(speed, 0, acceleration * 0.5f * dt);
		speed = Mathf.Clamp(speed, -maxReverseSpeed, maxSpeed);

		// Steering turns the car only while it moves, the other way round when reversing.
		if (steer != 0 && speed != 0)
			transform.Rotate(0, steer * steerSpeed * dt * Mathf.Clamp(speed / 5f, -1f, 1f), 0);

		Vector3 move = transform.forward * speed;
		if (body && !body.isKinematic)
			body.velocity = new Vector3(move.x, body.velocity.y, move.z);
		else
			transform.position += move * dt;

		SpinWheel(FrontLeftWheelTransform, dt);
		SpinWheel(FrontRightWheelTransform, dt);
		SpinWheel(RearLeftWheelTransform, dt);
		SpinWheel(RearRightWheelTransform, dt);
	}

	void SpinWheel(Transform wheel, float dt)
	{
		if (wheel)
			wheel.Rotate(speed * dt * 360f / 3f, 0, 0);
	}
}
