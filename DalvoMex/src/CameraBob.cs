using UnityEngine;

/// <summary>
/// Bobs the camera up and down while the player walks (faster while running) and settles it back
/// when the player stands still.
/// </summary>
public class CameraBob : MonoBehaviour
{
	public float bobbingSpeed = 10f;
	public float bobbingAmount = 0.05f;

	Vector3 restPosition;
	float timer;
	FPScontroller fpsController;

	void Awake()
	{
		restPosition = transform.localPosition;
		fpsController = transform.root.GetComponent<FPScontroller>();
	}

	void Update()
	{
		if (fpsController && fpsController.Walking)
		{
			timer += Time.deltaTime * bobbingSpeed * (fpsController.Running ? 1.5f : 1f);
			transform.localPosition = restPosition + Vector3.up * Mathf.Sin(timer) * bobbingAmount;
		}
		else
		{
			timer = 0;
			transform.localPosition = Vector3.Lerp(transform.localPosition, restPosition, 10f * Time.deltaTime);
		}
	}
}
