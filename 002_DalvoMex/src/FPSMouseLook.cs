using UnityEngine;

/// <summary>
/// Turns the view from the mouse while the cursor is locked, scaled by the Settings sensitivity:
/// on the player's root it turns left and right (MouseX), on the camera up and down (MouseY).
/// </summary>
public class FPSMouseLook : MonoBehaviour
{
	public enum RotationAxes
	{
		MouseXAndY,
		MouseX,
		MouseY
	}

	public RotationAxes axes = RotationAxes.MouseXAndY;
	public float minimumY = -60f;
	public float maximumY = 60f;

	float rotationY;

	void OnEnable()
	{
		rotationY = -transform.localEulerAngles.x;
		if (rotationY < -180f)
			rotationY += 360f;
		if (rotationY > 180f)
			rotationY -= 360f;
	}

	void Update()
	{
		if (GameResources.instance && !GameResources.instance.CursorLocked)
			return;

		float sensitivity = Settings.instance ? Settings.instance.Sensitivity : 3f;

		if (axes == RotationAxes.MouseX || axes == RotationAxes.MouseXAndY)
		{
			transform.Rotate(0, CFInput.GetAxis("Mouse X") * sensitivity, 0);
		}
		if (axes == RotationAxes.MouseY || axes == RotationAxes.MouseXAndY)
		{
			rotationY = Mathf.Clamp(rotationY + CFInput.GetAxis("Mouse Y") * sensitivity, minimumY, maximumY);
			transform.localEulerAngles = new Vector3(-rotationY, transform.localEulerAngles.y, 0);
		}
	}
}
