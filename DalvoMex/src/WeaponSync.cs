using UnityEngine;

/// <summary>
/// The gun of an AI gunner (in the AI's children). Each Fire sends one shot from firePoint; a
/// shot that meets the player, or the vehicle the player drives, takes damage off its
/// SinglePlayerDamage.
/// </summary>
public class WeaponSync : MonoBehaviour
{
	public Transform firePoint;
	public int damage = 5;
	public float range = 100f;
	public AudioClip fireSound;

	public void Fire()
	{
		if (fireSound && Audio.instance)
			Audio.instance.PlaySound(fireSound, 1f, firePoint.position);

		// Nearest first; the gunner's own colliders are passed over.
		foreach (RaycastHit hit in Physics.RaycastAll(firePoint.position, firePoint.forward, range))
		{
			if (hit.transform.root == transform.root)
				continue;

			SinglePlayerDamage target = hit.transform.GetComponentInParent<SinglePlayerDamage>();
			if (target && target.enabled)
				target.DoDamage(damage);
			return;
		}
	}
}
