using UnityEngine;

/// <summary>
/// An animation an AI plays by name ("Run", "React", "Reload"...), with its wrap mode and speed.
/// </summary>
[System.Serializable]
public class Clip
{
	public string name;
	public AnimationClip animationClip;
	public WrapMode wrapMode = WrapMode.Default;
	public float speed = 1f;
}
