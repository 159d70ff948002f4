using UnityEngine;

/// <summary>
/// Turns the view from the mouse while the cursor is locked, scaled by the Settings sensitivity:
/// on the player's root it turns left and right (MouseX), on the camera up and down (MouseY).
/// Where no Settings object is (single-player maps) the sensitivity the settings panels saved counts.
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
	PhotonView view;

	void Awake()
	{
		view = GetComponentInParent<PhotonView>();
	}

	void OnEnable()
	{
		rotationY = -transform.localEulerAngles.x;
		if (rotationY < -180f)
			rotationY += 360f;
		if (rotationY > 180f)
			rotationY -= 360f;
	}

	/// <summary>
	/// Settings' sensitivity where the scene has a Settings object, else the value both settings
	/// panels save (3 when none is saved, as Settings starts).
	/// </summary>
	public static float Sensitivity
	{
		get
		{
			float saved = PlayerPrefs.GetFloat("sensitivity");
			if (Settings.instance)
				return Settings.instance.Sensitivity;
			if (saved != 0)
				return Mathf.Clamp(saved, 0.1f, 10);
			return 3f;
		}
	}

	void Update()
	{
		if (GameResources.instance && !GameResources.instance.CursorLocked || view && !view.isMine)
			return;

		float sensitivity = Sensitivity;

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
