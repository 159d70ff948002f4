/*
 * Component that pairs a collider with a DynamicRenderer entry, whose renderer field is hidden in
 * the Inspector.
 */
using UnityEngine;

public class DynamicRendererBehaviour : MonoBehaviour {
	public Collider mainCollider;
	[HideInInspector]
	public DynamicRenderer dynamicRenderer;
}
