using UnityEngine;

/// <summary>
/// A projectile fired by a vehicle or helicopter. Every client sees it fly, but only the
/// shooter's copy (doDamage) deals damage when it hits a player, a vehicle or an AI.
/// </summary>
public class Bullet : MonoBehaviour
{
	public bool doDamage;
	public bool firedByPlayer;

	public float damage = 25f;
}
