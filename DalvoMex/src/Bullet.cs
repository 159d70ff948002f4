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
	public float speed = 80f;
	public float lifeTime = 4f;

	/// <summary>
	/// The vehicle that fired it: the one whose current weapon has a shoot point where the bullet
	/// starts. Its shots pass through it.
	/// </summary>
	Transform shooter;

	void Start()
	{
		foreach (VehicleBehaviour v in FindObjectsOfType<VehicleBehaviour>())
			if (v.CurWeapon != null && FiredFrom(v.CurWeapon))
				shooter = v.transform;
		foreach (HelicopterBehaviour h in FindObjectsOfType<HelicopterBehaviour>())
			if (h.CurWeapon != null && FiredFrom(h.CurWeapon))
				shooter = h.transform;
		Destroy(gameObject, lifeTime);
	}

	bool FiredFrom(VehicleWeaponSet weapon)
	{
		if (weapon.ShootPos == null)
			return false;
		foreach (Transform p in weapon.ShootPos)
			if (p && (p.position - transform.position).sqrMagnitude < 0.01f)
				return true;
		return false;
	}

	/// <summary>
	/// Flies straight on; whatever lies on this step's stretch of the path is hit.
	/// </summary>
	void FixedUpdate()
	{
		float step = speed * Time.fixedDeltaTime;
		foreach (RaycastHit hit in Physics.RaycastAll(transform.position, transform.forward, step, Physics.AllLayers))
		{
			if (shooter && hit.collider.transform.root == shooter)
				continue;
			if (hit.collider.isTrigger)
			{
				// A spawn shield stops the other team's shots; other triggers let them through.
				SpawnProtection shield = hit.collider.GetComponent<SpawnProtection>();
				if (!shield || PhotonNetwork.room == null || shield.Team == WeaponScript.MyTeam())
					continue;
				shield.GetHit();
			}
			else if (doDamage)
			{
				Hit(hit.collider, hit.point);
			}
			Destroy(gameObject);
			return;
		}
		transform.position += transform.forward * step;
	}

	/// <summary>
	/// In a room: a player or vehicle of the other team (anyone's in DM) takes the damage with the
	/// shooter as attacker. In single player the player's shots hurt the AI as a gun's do, an AI's
	/// shots the player or his vehicle.
	/// </summary>
	void Hit(Collider target, Vector3 point)
	{
		if (PhotonNetwork.room != null)
		{
			PlayerDamage pd = target.GetComponentInParent<PlayerDamage>();
			VehicleDamage vd = target.GetComponentInParent<VehicleDamage>();
			if (pd)
			{
				if (!pd.photonView.isMine && WeaponScript.IsEnemy(pd.photonView.owner))
					pd.TotalDamage(damage, PhotonNetwork.player);
			}
			else if (vd)
			{
				VehicleBehaviour vb = vd.GetComponent<VehicleBehaviour>();
				HelicopterBehaviour hb = vd.GetComponent<HelicopterBehaviour>();
				string team = null;
				if (vb)
					team = vb.teamName;
				else if (hb)
					team = hb.teamName;
				if (RoomMultiplayerMenu.instance.gameMode == "DM" || team != WeaponScript.MyTeam())
					vd.ApplyDamage(damage, PhotonNetwork.player);
			}
			return;
		}

		if (firedByPlayer)
		{
			WeaponScript.Hit(target, point, damage, shooter);
			return;
		}
		SinglePlayerDamage spd = target.GetComponentInParent<SinglePlayerDamage>();
		if (spd && spd.enabled)
			spd.DoDamage((int)damage);
	}
}
