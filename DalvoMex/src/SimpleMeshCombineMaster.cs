/*
 * Component exposing a single Inspector flag, generateLightmapUV, with no behavior of its own.
 */
using UnityEngine;

public class SimpleMeshCombineMaster : MonoBehaviour {
	public bool generateLightmapUV;
} // class SimpleMeshCombineMaster
