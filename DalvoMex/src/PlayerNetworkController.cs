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

	Vector3 netPosition;
	Quaternion netRotation;
	bool netReceived;

	void Awake()
	{
		if (GameResources.instance && !GameResources.instance.PlayerActors.Contains(this))
		{
			// Kept in the order of PhotonNetwork.playerList (by actor number), as NameplatesHandler
			// pairs the two lists by index.
			GameResources.instance.PlayerActors.Add(this);
			GameResources.instance.PlayerActors.Sort((a, b) => a.photonView.ownerId.CompareTo(b.photonView.ownerId));
		}
	}

	/// <summary>
	/// Another player's copy keeps no camera (child 0), no input and no HUD; the statics its parts
	/// set in Awake point back to the local player's.
	/// </summary>
	void Start()
	{
		// WaveZombies: every copy of a player is a survivor the zombies chase and the dead watch.
		if (WaveHumanSpectatorManager.instance)
			WaveHumanSpectatorManager.instance.PlayerSpawned(gameObject);

		if (photonView.isMine)
		{
			if (GameResources.instance)
				GameResources.instance.CursorLocked = true;
			return;
		}

		if (transform.childCount > 0)
			transform.GetChild(0).gameObject.SetActive(false);
		foreach (MonoBehaviour b in GetComponentsInChildren<MonoBehaviour>(true))
		{
			if (b is FPScontroller || b is FPSMouseLook || b is CameraBob || b is VehicleDetector || b is WeaponManager || b is AmmoDisplay || b is CharacterAnimation)
				b.enabled = false;
		}

		GameObject local = RoomMultiplayerMenu.instance ? RoomMultiplayerMenu.instance.Player : null;
		if (VehicleDetector.instance && VehicleDetector.instance.transform.root == transform)
			VehicleDetector.instance = local ? local.GetComponentInChildren<VehicleDetector>(true) : null;
		if (WeaponManager.instance && WeaponManager.instance.transform.root == transform)
			WeaponManager.instance = local ? local.GetComponentInChildren<WeaponManager>(true) : null;
		if (AmmoDisplay.instance && AmmoDisplay.instance.transform.root == transform)
			AmmoDisplay.instance = local ? local.GetComponent<AmmoDisplay>() : null;
	}

	/// <summary>
	/// The owner sends where his player stands; the other copies glide there.
	/// </summary>
	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting)
		{
			stream.SendNext(transform.position);
			stream.SendNext(transform.rotation);
		}
		else
		{
			netPosition = (Vector3)stream.ReceiveNext();
			netRotation = (Quaternion)stream.ReceiveNext();
			netReceived = true;
		}
	}

	void OnDestroy()
	{
		if (GameResources.instance)
			GameResources.instance.PlayerActors.Remove(this);
	}

	/// <summary>
	/// A leaving owner's player is off the list at once (his body goes at the end of the frame).
	/// </summary>
	void OnPhotonPlayerDisconnected(PhotonPlayer other)
	{
		if (other.ID == photonView.ownerId)
			OnDestroy();
	}

	void Update()
	{
		vehicleTransitionTimer += Time.deltaTime;

		if (!photonView.isMine && netReceived)
		{
			transform.position = Vector3.Lerp(transform.position, netPosition, 10f * Time.deltaTime);
			transform.rotation = Quaternion.Lerp(transform.rotation, netRotation, 10f * Time.deltaTime);
		}
	}

	/// <summary>
	/// Replays a machine gun or handgun shot on the other clients.
	/// </summary>
	public void syncMachineGun(float errorAngle)
	{
		WeaponManager wm = GetComponentInChildren<WeaponManager>();
		syncSend(wm && wm.SelectedWeapon ? wm.SelectedWeapon.GunType : WeaponScript.gunType.MACHINE_GUN, errorAngle);
	}

	/// <summary>
	/// Replays a shotgun shot of the given number of pellets on the other clients.
	/// </summary>
	public void syncShotGun(int fractions)
	{
		syncSend(WeaponScript.gunType.SHOTGUN, fractions);
	}

	/// <summary>
	/// Replays a grenade throw on the other clients.
	/// </summary>
	public void syncGrenadeLauncher(float initialSpeed)
	{
		syncSend(WeaponScript.gunType.GRENADE_LAUNCHER, initialSpeed);
	}

	/// <summary>
	/// Replays a knife hit on the other clients.
	/// </summary>
	public void syncKnife()
	{
		syncSend(WeaponScript.gunType.KNIFE, 0);
	}

	void syncSend(WeaponScript.gunType kind, float value)
	{
		if (PhotonNetwork.room != null && photonView.isMine)
			photonView.RPC("syncShot", PhotonTargets.Others, (int)kind, value);
	}

	/// <summary>
	/// The shot seen on this copy of the shooter: the body plays the hands' clip, the weapon its
	/// sound, a grenade flies (harmless: the shooter's client dealt the damage).
	/// </summary>
	[PunRPC]
	void syncShot(int kind, float value)
	{
		CharacterAnimation body = GetComponentInChildren<CharacterAnimation>(true);
		Animation anim = body ? body.GetComponent<Animation>() : null;
		if (anim && body.Animations != null)
		{
			AnimationClip clip = body.Animations.fireStill;
			if (kind == (int)WeaponScript.gunType.KNIFE)
				clip = body.Animations.knifeHit;
			else if (kind == (int)WeaponScript.gunType.GRENADE_LAUNCHER)
				clip = body.Animations.throwNade;
			if (clip)
				anim.Play(clip.name);
		}
		foreach (WeaponScript w in GetComponentsInChildren<WeaponScript>(true))
		{
			if ((int)w.GunType != kind)
				continue;
			AudioSource sound = w.GetComponent<AudioSource>();
			if (sound)
				sound.Play();
			if (kind == (int)WeaponScript.gunType.GRENADE_LAUNCHER)
			{
				Transform eye = w.weaponManager && w.weaponManager.transform.parent ? w.weaponManager.transform.parent : transform;
				StartCoroutine(w.Grenade(eye.position + eye.forward * 0.5f, eye.forward * value, false));
			}
			break;
		}
	}

	/// <summary>
	/// Sent to the master client, which hands the vehicle's view to the asking player unless
	/// someone else sits in it; a helicopter's seat is given from here too (its asker sends no
	/// SetOnVehicle of his own).
	/// </summary>
	[PunRPC]
	public void AskingForVehicle(int actor, int vehicleViewId)
	{
		PhotonView vehicle = PhotonView.Find(vehicleViewId);
		if (vehicle == null || !PhotonNetwork.isMasterClient)
			return;
		GameObject inside = Rider(vehicle);
		if (inside && inside != gameObject)
			return;
		vehicle.TransferOwnership(actor);
		if (vehicle.GetComponent<HelicopterBehaviour>())
			photonView.RPC("SetOnVehicle", PhotonTargets.AllViaServer, actor, vehicleViewId);
	}

	static GameObject Rider(PhotonView vehicle)
	{
		VehicleBehaviour car = vehicle.GetComponent<VehicleBehaviour>();
		HelicopterBehaviour heli = vehicle.GetComponent<HelicopterBehaviour>();
		if (car)
			return car.PlayerInside;
		if (heli)
			return heli.PlayerInside;
		return null;
	}

	/// <summary>
	/// The vehicle this player sits in (his own client carries him along with it).
	/// </summary>
	Transform seat;

	/// <summary>
	/// Seats this player in the vehicle on every client (the first one in keeps it): he is listed
	/// in PlayerSync, the vehicle belongs to him and his body is hidden inside it. On his own client
	/// he takes the wheel as VehicleDetector.SpSetVehicle does offline: chase camera, the vehicle's
	/// weapons on the HUD, his own view, weapons and collider off.
	/// </summary>
	[PunRPC]
	public void SetOnVehicle(int actor, int vehicleViewId)
	{
		PhotonView view = PhotonView.Find(vehicleViewId);
		VehicleBehaviour car = view ? view.GetComponent<VehicleBehaviour>() : null;
		HelicopterBehaviour heli = view ? view.GetComponent<HelicopterBehaviour>() : null;
		if (!car && !heli)
			return;
		GameObject inside = Rider(view);
		if (inside && inside != gameObject)
			return;

		view.ownerId = actor;
		PlayerSync.AddToList(photonView.viewID, vehicleViewId);
		vehicleTransitionTimer = 0;
		seat = view.transform;
		ShowBody(false);

		if (!photonView.isMine)
		{
			if (car)
			{
				car.PlayerInside = gameObject;
				car.IsBeingDriven = true;
			}
			if (heli)
			{
				heli.PlayerInside = gameObject;
				heli.IsBeingDriven = true;
			}
			return;
		}

		// Ignore Raycast on the driver's client: his aim and interaction rays pass through the vehicle (exit sets 0).
		foreach (Transform t in view.GetComponentsInChildren<Transform>(true))
		{
			t.gameObject.layer = 2;
		}

		VehicleDetector detector = GetComponentInChildren<VehicleDetector>(true);
		detector.CurrentVehicle = view.transform;
		foreach (FPSMouseLook look in GetComponentsInChildren<FPSMouseLook>())
		{
			look.enabled = false;
		}
		if (car)
		{
			car.EnterVehicle();
			car.IsBeingDriven = true;
			car.PlayerInside = gameObject;
			car.NetStartEngine();
		}
		if (heli)
		{
			heli.PlayerInside = gameObject;
			heli.EnterVehicle();
		}
		GetComponent<CharacterController>().enabled = false;
		foreach (GameObject go in detector.ObjectsToDisableWhenUsingVehicle)
		{
			go.SetActive(false);
		}
		WeaponManager weapons = GetComponentInChildren<WeaponManager>();
		if (weapons)
			weapons.HideAllWeapons();
		AmmoDisplay.instance.SetGuns();

		VehicleKind kind = car ? car.kind : heli.kind;
		if (!RoomMultiplayerMenu.instance.ActiveVehicles.Contains(kind))
			RoomMultiplayerMenu.instance.ActiveVehicles.Add(kind);
	}

	void LateUpdate()
	{
		if (seat && photonView.isMine)
			transform.position = seat.position;
	}

	/// <summary>
	/// Shows or hides the body (and, on the others' copies, its collider) while he rides.
	/// </summary>
	void ShowBody(bool show)
	{
		foreach (Renderer r in GetComponentsInChildren<Renderer>())
		{
			r.enabled = show;
		}
		CharacterController cc = GetComponent<CharacterController>();
		if (cc && !photonView.isMine)
			cc.enabled = show;
	}

	/// <summary>
	/// Puts the player at newPos on every client, after leaving a vehicle; the player is no longer
	/// listed as riding one.
	/// </summary>
	[PunRPC]
	public void TeleportPosition(Vector3 newPos)
	{
		seat = null;
		transform.position = newPos;
		PlayerSync.RemoveFromList(photonView.viewID);
		vehicleTransitionTimer = 0;
		ShowBody(true);
		if (photonView.isMine)
			foreach (FPSMouseLook look in GetComponentsInChildren<FPSMouseLook>(true))
			{
				look.enabled = true;
			}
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
