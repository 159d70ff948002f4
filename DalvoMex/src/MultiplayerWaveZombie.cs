using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// The zombie MultiplayerWaveManager spawns over the network in WaveZombies. The master client
/// moves it toward the nearest survivor and sends its pose and its hits to the others; a weapon
/// hit goes through the server to every client, so all of them count the same hits in the same
/// order. On death it leaves the wave's alive list and the spectator list, and the killer gets
/// the kill and the reward. Child 0 is the camera the zombie spectator looks through.
/// </summary>
public class MultiplayerWaveZombie : Photon.MonoBehaviour
{
	public int health = 100;
	public int damage = 10;
	public float attackDistance = 2f;
	public float attackRate = 1.5f;
	public float speed = 3.5f;

	public int KillReward = 100;
	public int HeadshotReward = 130;

	public AudioClip attackSound;

	NavMeshAgent agent;
	float attackTimer;
	float syncTimer;
	Vector3 remotePos;
	Quaternion remoteRot;
	bool dead;

	void Awake()
	{
		agent = GetComponentInChildren<NavMeshAgent>();
		remotePos = transform.position;
		remoteRot = transform.rotation;
	}

	void Update()
	{
		// After the game is over the zombies stand where they are.
		if (dead || RoomMultiplayerMenu.instance.gameOver)
			return;

		if (!PhotonNetwork.isMasterClient)
		{
			transform.position = Vector3.Lerp(transform.position, remotePos, 10f * Time.deltaTime);
			transform.rotation = Quaternion.Lerp(transform.rotation, remoteRot, 10f * Time.deltaTime);
			return;
		}

		GameObject target = NearestSurvivor();
		if (target)
		{
			Vector3 flat = target.transform.position - transform.position;
			flat.y = 0;
			if (flat != Vector3.zero)
				transform.rotation = Quaternion.LookRotation(flat);

			if (agent && agent.enabled)
			{
				agent.speed = speed;
				agent.stoppingDistance = attackDistance * 0.8f;
				agent.SetDestination(target.transform.position);
			}
			else
				transform.position = Vector3.MoveTowards(transform.position, target.transform.position, speed * Time.deltaTime);

			attackTimer += Time.deltaTime;
			if (Vector3.Distance(transform.position, target.transform.position) <= attackDistance && attackTimer >= attackRate)
			{
				attackTimer = 0;
				PhotonView targetView = target.GetComponent<PhotonView>();
				if (targetView)
					photonView.RPC("HitPlayer", PhotonTargets.All, targetView.viewID);
			}
		}
		else if (agent && agent.enabled)
			agent.SetDestination(transform.position);

		syncTimer += Time.deltaTime;
		if (syncTimer >= 0.1f)
		{
			syncTimer = 0;
			photonView.RPC("SyncPose", PhotonTargets.Others, transform.position, transform.rotation);
		}
	}

	/// <summary>
	/// The nearest living survivor of WaveHumanSpectatorManager's list, null when none is left.
	/// </summary>
	GameObject NearestSurvivor()
	{
		if (!WaveHumanSpectatorManager.instance)
			return null;

		GameObject nearest = null;
		float best = float.MaxValue;
		foreach (GameObject player in WaveHumanSpectatorManager.instance.players)
		{
			if (!player)
				continue;
			float d = Vector3.Distance(player.transform.position, transform.position);
			if (d < best)
			{
				best = d;
				nearest = player;
			}
		}
		return nearest;
	}

	[PunRPC]
	void SyncPose(Vector3 position, Quaternion rotation)
	{
		remotePos = position;
		remoteRot = rotation;
	}

	/// <summary>
	/// Runs on every client; only the victim's own client deals the damage (PlayerDamage).
	/// </summary>
	[PunRPC]
	void HitPlayer(int playerViewId)
	{
		PhotonView view = PhotonView.Find(playerViewId);
		if (view == null || dead)
			return;

		if (attackSound && Audio.instance)
			Audio.instance.PlaySound(attackSound, 1f, transform.position);

		PlayerDamage playerDamage = view.GetComponent<PlayerDamage>();
		if (playerDamage)
			playerDamage.TotalDamage(damage);
	}

	/// <summary>
	/// A weapon hit by the local player (WeaponScript): sent through the server to every client.
	/// </summary>
	public void ApplyDamage(int dmg, PhotonPlayer attacker, bool headshot)
	{
		if (!dead)
			photonView.RPC("Damage", PhotonTargets.AllViaServer, dmg, attacker != null ? attacker.ID : -1, headshot);
	}

	[PunRPC]
	void Damage(int dmg, int attackerId, bool headshot)
	{
		if (dead)
			return;

		health -= dmg;
		if (health <= 0)
			Die(attackerId, headshot);
	}

	/// <summary>
	/// On every client: the body goes out of play; the killer's client counts the kill and the
	/// reward; the master removes the zombie from the network.
	/// </summary>
	void Die(int attackerId, bool headshot)
	{
		dead = true;
		health = 0;
		if (agent)
			agent.enabled = false;
		foreach (Renderer r in GetComponentsInChildren<Renderer>())
			r.enabled = false;
		foreach (Collider c in GetComponentsInChildren<Collider>())
			c.enabled = false;

		if (MultiplayerWaveManager.instance)
			MultiplayerWaveManager.instance.aiAlive.Remove(gameObject);
		if (WaveZombieSpectatorManager.instance)
			WaveZombieSpectatorManager.instance.ZombieDied(gameObject);

		if (attackerId == PhotonNetwork.player.ID)
		{
			PlayerDamage.AddToOwnProperty("Kills");
			if (Authentication.instance)
				Authentication.instance.MyAccount.KillZombieSp++;

			if (IngameInterface.instance)
			{
				IngameInterface.instance.headshot = headshot;
				IngameInterface.instance.upgradePoints += headshot ? HeadshotReward : KillReward;
			}
		}

		if (PhotonNetwork.isMasterClient)
			PhotonNetwork.Destroy(gameObject);
	}
}
