using UnityEngine;

/// <summary>
/// An attack animation; the hit lands secondsToDoAttack after it starts.
/// </summary>
[System.Serializable]
public class AttackClip : Clip
{
	public float secondsToDoAttack;
}
