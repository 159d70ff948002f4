using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// The zombie MultiplayerWaveManager spawns over the network in WaveZombies. The master client
/// moves it toward the nearest survivor and sends its pose and its hits to the others; weapon
/// damage reaches every client through ApplyDamage. On death it leaves the wave's alive list and
/// the spectator list, and the killer gets the kill and the reward.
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
		if (dead)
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
				agent.SetDestination(target.transform.position);
			}
			else
			{
				transform.position = Vector3.MoveTowards(transform.position, target.transform.position, speed * Time.deltaTime);
			}

			attackTimer += Time.deltaTime;
			if (Vector3.Distance(transform.position, target.transform.position) <= attackDistance && attackTimer >= attackRate)
			{
				attackTimer = 0;
				PhotonView targetView = target.GetComponent<PhotonView>();
				if (targetView)
					photonView.RPC("HitPlayer", PhotonTargets.All, targetView.viewID);
			}
		}

		syncTimer += Time.deltaTime;
		if (syncTimer >= 0.1f)
		{
			syncTimer = 0;
			photonView.RPC("SyncPose", PhotonTargets.Others, transform.position, transform.rotation);
		}
	}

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
	/// Runs on every client, as PlayerDamage expects.
	/// </summary>
	[PunRPC]
	void HitPlayer(int playerViewId)
	{
		PhotonView view = PhotonView.Find(playerViewId);
		if (view == null)
			return;

		if (attackSound && Audio.instance)
			Audio.instance.PlaySound(attackSound, 1f, transform.position);

		PlayerDamage playerDamage = view.GetComponent<PlayerDamage>();
		if (playerDamage)
			playerDamage.TotalDamage(damage);
	}

	/// <summary>
	/// A weapon hit; the shooter sends it to all clients.
	/// </summary>
	[PunRPC]
	public void ApplyDamage(int dmg, PhotonPlayer attacker, bool headshot)
	{
		if (dead)
			return;

		health -= dmg;
		if (health > 0)
			return;

		dead = true;

		if (MultiplayerWaveManager.instance)
			MultiplayerWaveManager.instance.aiAlive.Remove(gameObject);
		if (WaveZombieSpectatorManager.instance)
			WaveZombieSpectatorManager.instance.ZombieDied(gameObject);

		if (attacker != null && attacker.ID == PhotonNetwork.player.ID)
		{
			int kills = 0;
			if (PhotonNetwork.player.customProperties["Kills"] != null)
				kills = (int)PhotonNetwork.player.customProperties["Kills"];
			PhotonNetwork.player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable() { { "Kills", kills + 1 } }, null, false);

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
