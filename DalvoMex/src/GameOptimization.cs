/*
 * Culls registered renderer groups every frame: a singleton set in Awake holds DynamicRenderer
 * entries, and Update turns each entry's renderers on or off depending on whether its collider
 * bounds meet the main camera's frustum. The static add and remove methods go through that
 * instance, so they only work once Awake has run.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameOptimization : MonoBehaviour
{
	public static GameOptimization instance;
	public List<DynamicRenderer> DynamicRenderers = new List<DynamicRenderer>();

	private void Awake()
	{
		instance = this;
	}

	public static void AddDynamicRenderer(DynamicRenderer renderer)
	{
		instance.DynamicRenderers.Add(renderer);
	}
	public static void RemoveDynamicRenderer(DynamicRenderer renderer)
	{
		instance.DynamicRenderers.Remove(renderer);
	}

	void Update()
	{
		for (int i = 0; i < DynamicRenderers.Count; i++)
		{
			if (CanBeSeen(DynamicRenderers[i]))
			{
				for (int a = 0; a < DynamicRenderers[i].Renderers.Count; a++)
				{
					if (!DynamicRenderers[i].Renderers[a].enabled)
					{
						DynamicRenderers[i].Renderers[a].enabled = true;
					}
				}
			}
			else
			{
				for (int a = 0; a < DynamicRenderers[i].Renderers.Count; a++)
				{
					if (DynamicRenderers[i].Renderers[a].enabled)
					{
						DynamicRenderers[i].Renderers[a].enabled = false;
					}
				}
			}
		}
	}

	public bool CanBeSeen(DynamicRenderer dynRenderer)
	{
		// With no main camera every entry counts as visible, so its renderers stay enabled.
		if (Camera.main == null)
		{
			return true;
		}

		// Planes are recomputed on each call, which means once per entry per frame.
		Plane[] planes = GeometryUtility.CalculateFrustumPlanes(Camera.main);

		if (GeometryUtility.TestPlanesAABB(planes, dynRenderer.collider.bounds))
		{
			return true;
		}

		return false;
	}
}

[System.Serializable]
public class DynamicRenderer
{
	public Collider collider;
	public List<Renderer> Renderers = new List<Renderer>();
}
