// Stand-in for the store asset's cross-platform input wrapper (CFInput): on desktop it passes
// every call straight to UnityEngine.Input.
using UnityEngine;

public static class CFInput
{
	public static bool GetKey(KeyCode key)
	{
		return Input.GetKey(key);
	}

	public static bool GetKeyDown(KeyCode key)
	{
		return Input.GetKeyDown(key);
	}

	public static float GetAxis(string axisName)
	{
		return Input.GetAxis(axisName);
	}

	public static bool GetMouseButton(int button)
	{
		return Input.GetMouseButton(button);
	}

	public static bool GetMouseButtonDown(int button)
	{
		return Input.GetMouseButtonDown(button);
	}
}
