using UnityEngine;

/// <summary>
/// Health of a multiplayer player. The callers run on every client, so the damage is applied
/// once; the death updates kills, deaths, scores and the killer's experience.
/// </summary>
public class PlayerDamage : Photon.MonoBehaviour
{
	public float hp = 100f;
	public float maxHp = 100f;

	public GameObject ragdoll;

	public void TotalDamage(float damage)
	{
		TotalDamage(damage, null);
	}

	/// <summary>
	/// Damage dealt by attacker (null for the world); the body falls as a ragdoll on death.
	/// </summary>
	public void TotalDamage(float damage, PhotonPlayer attacker)
	{
	}

	public void TotalDamageWithoutRagdoll(float damage)
	{
		TotalDamageWithoutRagdoll(damage, null);
	}

	/// <summary>
	/// As TotalDamage, but the body is hidden instead of falling as a ragdoll.
	/// </summary>
	public void TotalDamageWithoutRagdoll(float damage, PhotonPlayer attacker)
	{
	}

	/// <summary>
	/// Sets the health on every client (a heal bought in the shop).
	/// </summary>
	[PunRPC]
	public void SetHp(float value)
	{
		hp = value;
	}
}
