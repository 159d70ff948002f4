/*
 * Attaches a single inspector-editable requirement string to a game object.
 */
using UnityEngine;
using System.Xml.Serialization;

public class DemoRequirement : MonoBehaviour {

	public string Requirement;
}
