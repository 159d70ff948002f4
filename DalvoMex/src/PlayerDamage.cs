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

	public bool dead;

	public void TotalDamage(float damage)
	{
		TotalDamage(damage, null);
	}

	/// <summary>
	/// Damage dealt by attacker (null for the world); the body falls as a ragdoll on death.
	/// </summary>
	public void TotalDamage(float damage, PhotonPlayer attacker)
	{
		Damage(damage, attacker, true);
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
		Damage(damage, attacker, false);
	}

	/// <summary>
	/// One client decides the hit and sends it to all: the attacker's, or for a hit from the
	/// world, the victim's own.
	/// </summary>
	void Damage(float damage, PhotonPlayer attacker, bool useRagdoll)
	{
		if (dead)
			return;

		bool decides = attacker != null ? attacker.ID == PhotonNetwork.player.ID : photonView.isMine;
		if (decides)
			photonView.RPC("Hit", PhotonTargets.All, damage, attacker != null ? attacker.ID : -1, useRagdoll);
	}

	[PunRPC]
	void Hit(float damage, int attackerId, bool useRagdoll)
	{
		if (dead)
			return;

		hp -= damage;
		if (hp > 0)
			return;

		hp = 0;
		dead = true;
		Die(attackerId >= 0 ? PhotonPlayer.Find(attackerId) : null, useRagdoll);
	}

	/// <summary>
	/// Runs on every client: the body goes; the killer's client counts the kill, the team score
	/// and the experience; the victim's client counts the death and lets him join again.
	/// </summary>
	void Die(PhotonPlayer attacker, bool useRagdoll)
	{
		RoomMultiplayerMenu rmm = RoomMultiplayerMenu.instance;

		if (useRagdoll && ragdoll)
			Destroy(Instantiate(ragdoll, transform.position, transform.rotation), 5f);
		foreach (Renderer r in GetComponentsInChildren<Renderer>())
			r.enabled = false;

		if (rmm.gameMode == "WaveZombies" && WaveHumanSpectatorManager.instance)
			WaveHumanSpectatorManager.instance.PlayerDied(gameObject);

		if (attacker != null && attacker.isLocal && !photonView.isMine)
		{
			AddToOwnProperty("Kills");
			Authentication.instance.MyAccount.kills++;

			string team = (string)PhotonNetwork.player.customProperties["TeamName"];
			string key = null;
			if (team == rmm.team_1.teamName)
				key = "Team1Score";
			else if (team == rmm.team_2.teamName)
				key = "Team2Score";
			PhotonPlayer victim = photonView.owner;
			if (key != null && rmm.gameMode != "DM" && (victim == null || team != (string)victim.customProperties["TeamName"]))
			{
				int score = PhotonNetwork.room.customProperties[key] != null ? (int)PhotonNetwork.room.customProperties[key] : 0;
				PhotonNetwork.room.SetCustomProperties(new ExitGames.Client.Photon.Hashtable() { { key, score + 1 } });
			}

			GameResources.instance.GetExp(GameResources.instance.ExpForKill);
		}

		if (photonView.isMine)
		{
			AddToOwnProperty("Deaths");
			Authentication.instance.MyAccount.deaths++;
			if (rmm.Player == gameObject)
				rmm.LocalPlayerDied();
			PhotonNetwork.Destroy(gameObject);

			if (rmm.gameMode == "WaveZombies" && WaveHumanSpectatorManager.instance)
				WaveHumanSpectatorManager.instance.enabled = true;
		}
	}

	public static void AddToOwnProperty(string key)
	{
		object value = PhotonNetwork.player.customProperties[key];
		PhotonNetwork.player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable() { { key, (value != null ? (int)value : 0) + 1 } }, null, false);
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
