// Stand-in for the store asset's helicopter controller: flies the helicopter from the keys
// (PressedKeyCode) only on the client of its local driver, in a plain way: the engine force
// climbs or sinks it around the hover force, forward/back and strafe keys move it, turn keys
// yaw it; without a driver its engine is off and it sinks to the ground. The rotors spin with
// the engine force. Space speeds up, Left Ctrl slows down, W/S forward/back, A/D turn, the
// left/right arrows strafe.
using UnityEngine;

public class HelicopterController : MonoBehaviour
{
	public RotorController MainRotorController;
	public RotorController SubRotorController;

	public float EngineForce;
	public float MaxEngineForce = 40f;
	public float HoverEngineForce = 20f;
	public float EngineForceRate = 10f;
	public float ClimbSpeed = 8f;
	public float ForwardSpeed = 20f;
	public float StrafeSpeed = 10f;
	public float TurnSpeed = 60f;
	/// <summary>
	/// Rotor degrees a second for each unit of engine force.
	/// </summary>
	public float RotorSpeedPerForce = 50f;

	Rigidbody body;
	HelicopterBehaviour helicopter;
	float groundY;

	void Awake()
	{
		body = GetComponent<Rigidbody>();
		helicopter = GetComponent<HelicopterBehaviour>();
		groundY = transform.position.y;
	}

	static bool Pressed(PressedKeyCode code)
	{
		switch (code)
		{
			case PressedKeyCode.SpeedUpPressed: return CFInput.GetKey(KeyCode.Space);
			case PressedKeyCode.SpeedDownPressed: return CFInput.GetKey(KeyCode.LeftControl);
			case PressedKeyCode.ForwardPressed: return CFInput.GetKey(KeyCode.W);
			case PressedKeyCode.BackPressed: return CFInput.GetKey(KeyCode.S);
			case PressedKeyCode.LeftPressed: return CFInput.GetKey(KeyCode.LeftArrow);
			case PressedKeyCode.RightPressed: return CFInput.GetKey(KeyCode.RightArrow);
			case PressedKeyCode.TurnLeftPressed: return CFInput.GetKey(KeyCode.A);
			case PressedKeyCode.TurnRightPressed: return CFInput.GetKey(KeyCode.D);
		}
		return false;
	}

	/// <summary>
	/// The client that moves it: its owner (or single player). Without a driver its engine is off
	/// and it sinks to the ground.
	/// </summary>
	bool SimulatedHere()
	{
		return !helicopter || helicopter.singleplayer || helicopter.photonView.isMine;
	}

	void FixedUpdate()
	{
		if (!SimulatedHere())
			return;
		bool driven = !helicopter || RCCCarControllerV2.DrivenHere(helicopter, helicopter.IsBeingDriven, helicopter.PlayerInside, helicopter.singleplayer);

		float dt = Time.fixedDeltaTime;

		if (driven && Pressed(PressedKeyCode.SpeedUpPressed))
			EngineForce += EngineForceRate * dt;
		if (driven && Pressed(PressedKeyCode.SpeedDownPressed))
			EngineForce -= EngineForceRate * dt;
		EngineForce = Mathf.Clamp(EngineForce, 0, MaxEngineForce);

		if (MainRotorController)
			MainRotorController.RotarSpeed = EngineForce * RotorSpeedPerForce;
		if (SubRotorController)
			SubRotorController.RotarSpeed = EngineForce * RotorSpeedPerForce;

		// Standing on the ground below the hover force; off the ground the keys move it.
		float climb = (EngineForce - HoverEngineForce) / HoverEngineForce * ClimbSpeed;
		bool airborne = transform.position.y > groundY + 0.01f || climb > 0;

		Vector3 flatForward = transform.forward;
		flatForward.y = 0;
		flatForward = flatForward.normalized;
		Vector3 flatRight = transform.right;
		flatRight.y = 0;
		flatRight = flatRight.normalized;

		Vector3 velocity = Vector3.up * climb;
		if (airborne && driven)
		{
			if (Pressed(PressedKeyCode.ForwardPressed))
				velocity += flatForward * ForwardSpeed;
			if (Pressed(PressedKeyCode.BackPressed))
				velocity -= flatForward * ForwardSpeed;
			if (Pressed(PressedKeyCode.RightPressed))
				velocity += flatRight * StrafeSpeed;
			if (Pressed(PressedKeyCode.LeftPressed))
				velocity -= flatRight * StrafeSpeed;
			if (Pressed(PressedKeyCode.TurnRightPressed))
				transform.Rotate(0, TurnSpeed * dt, 0);
			if (Pressed(PressedKeyCode.TurnLeftPressed))
				transform.Rotate(0, -TurnSpeed * dt, 0);
		}

		Vector3 next = transform.position + velocity * dt;
		if (next.y < groundY)
		{
			next.y = groundY;
			velocity.y = 0;
		}

		if (body && !body.isKinematic)
		{
			body.velocity = velocity;
		}
		else
		{
			transform.position = next;
		}
	}
}
