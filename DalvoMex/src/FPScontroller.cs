using UnityEngine;

/// <summary>
/// Walks the player (on its root) with the CharacterController from the movement keys (W/A/S/D,
/// Z/Q/S/D with the zqsd keyboard style); Left Shift runs, C toggles crouch, X toggles prone.
/// </summary>
[RequireComponent(typeof(CharacterController))]
public class FPScontroller : MonoBehaviour
{
	public float walkSpeed = 6f;
	public float runSpeed = 10f;
	public float crouchSpeed = 3f;
	public float proneSpeed = 1.5f;

	public bool crouch;
	public bool prone;
	public bool grounded = true;
	public bool Walking;
	public bool Running;

	CharacterController controller;
	PhotonView view;
	float fallSpeed;

	void Awake()
	{
		controller = GetComponent<CharacterController>();
		view = GetComponent<PhotonView>();
	}

	void Update()
	{
		if (!controller || !controller.enabled || view && !view.isMine)
		{
			Walking = false;
			Running = false;
			return;
		}

		bool zqsd = Settings.instance && Settings.instance.style == KeyboardStyle.zqsd;

		float forward = 0, side = 0;
		if (CFInput.GetKey(zqsd ? KeyCode.Z : KeyCode.W))
			forward += 1;
		if (CFInput.GetKey(KeyCode.S))
			forward -= 1;
		if (CFInput.GetKey(KeyCode.D))
			side += 1;
		if (CFInput.GetKey(zqsd ? KeyCode.Q : KeyCode.A))
			side -= 1;

		if (CFInput.GetKeyDown(KeyCode.C))
		{
			crouch = !crouch;
			prone = false;
		}
		if (CFInput.GetKeyDown(KeyCode.X))
		{
			prone = !prone;
			crouch = false;
		}

		Walking = forward != 0 || side != 0;
		Running = Walking && !crouch && !prone && forward > 0 && CFInput.GetKey(KeyCode.LeftShift);

		float speed = walkSpeed;
		if (prone)
			speed = proneSpeed;
		else if (crouch)
			speed = crouchSpeed;
		else if (Running)
			speed = runSpeed;
		Vector3 move = (transform.forward * forward + transform.right * side).normalized * speed;

		controller.Move(move * Time.deltaTime);

		// Falls onto what is below (a player set down above the ground, e.g. beside a vehicle he left).
		RaycastHit hit;
		float height = Physics.Raycast(transform.position + Vector3.up * 0.5f, Vector3.down, out hit, 1000f) ? transform.position.y - hit.point.y : 0;
		grounded = height <= 0.01f;
		fallSpeed = grounded ? 0 : fallSpeed + 9.81f * Time.deltaTime;
		if (!grounded)
			controller.Move(Vector3.down * Mathf.Min(fallSpeed * Time.deltaTime, height));
	}
}
