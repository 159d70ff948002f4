using UnityEngine;

/// <summary>
/// Network side of a multiplayer player (on its root, beside PlayerDamage): registers the player
/// with GameResources, replays its shots on the other clients and seats it in vehicles.
/// </summary>
public class PlayerNetworkController : Photon.MonoBehaviour
{
	/// <summary>
	/// Seconds since the player last entered or left a vehicle.
	/// </summary>
	public float vehicleTransitionTimer;

	void Awake()
	{
		if (GameResources.instance && !GameResources.instance.PlayerActors.Contains(this))
			GameResources.instance.PlayerActors.Add(this);
	}

	void OnDestroy()
	{
		if (GameResources.instance)
			GameResources.instance.PlayerActors.Remove(this);
	}

	void Update()
	{
		vehicleTransitionTimer += Time.deltaTime;
	}

	/// <summary>
	/// Replays a machine gun or handgun shot on the other clients.
	/// </summary>
	public void syncMachineGun(float errorAngle)
	{
	}

	/// <summary>
	/// Replays a shotgun shot of the given number of pellets on the other clients.
	/// </summary>
	public void syncShotGun(int fractions)
	{
	}

	/// <summary>
	/// Replays a grenade throw on the other clients.
	/// </summary>
	public void syncGrenadeLauncher(float initialSpeed)
	{
	}

	/// <summary>
	/// Replays a knife hit on the other clients.
	/// </summary>
	public void syncKnife()
	{
	}

	/// <summary>
	/// Sent to the master client, which hands the vehicle's view to the asking player.
	/// </summary>
	[PunRPC]
	public void AskingForVehicle(int actor, int vehicleViewId)
	{
	}

	/// <summary>
	/// Seats this player in the vehicle on every client.
	/// </summary>
	[PunRPC]
	public void SetOnVehicle(int actor, int vehicleViewId)
	{
	}

	/// <summary>
	/// Puts the player at newPos on every client, after leaving a vehicle; the player is no longer
	/// listed as riding one.
	/// </summary>
	[PunRPC]
	public void TeleportPosition(Vector3 newPos)
	{
		transform.position = newPos;
		PlayerSync.RemoveToList(photonView.viewID);
		vehicleTransitionTimer = 0;
	}

	/// <summary>
	/// Hides the player's body, for a death inside a vehicle.
	/// </summary>
	[PunRPC]
	public void HideBody()
	{
		foreach (Renderer r in GetComponentsInChildren<Renderer>())
		{
			r.enabled = false;
		}
	}
}
