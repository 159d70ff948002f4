/*
 * Tracks a networked vehicle's health and tears the vehicle down at zero. ApplyDamage broadcasts a
 * buffered RPC so each client runs the matching GetVehicleDamage overload, which subtracts health
 * and, at zero, kills and ejects any occupant and drops the active-vehicle entry; only the owner
 * spawns the wreck and network-destroys the object. Update decays the overlay alphas those RPCs
 * raise, which OnGUI draws, and times the owner's stay outside the trigger named PERIMETER that
 * the trigger callbacks watch. Start and OnDestroy keep VehicleHandler's vehicle list matching
 * live instances.
 */
using UnityEngine;

public class VehicleDamage : Photon.MonoBehaviour {
	public GameObject VehicleDeadRagdoll;
    /// <summary>
    /// Set once the owner has spawned the wreck and asked for destruction, so damage RPCs arriving
    /// before the object disappears cannot spawn a second wreck.
    /// </summary>
    bool FinalDamageCalledAlready = false;

    public GUISkin guiSKin;
    public Texture2D bloodyScreen,hitMarkTexture;
    /// <summary>
    /// Overlay alphas are set to 2 on damage and decayed in Update; any value above 1 draws fully
    /// opaque.
    /// </summary>
    float hitMarkFade, bloodyScreenFade;

    public float Health = 100f;
    bool InsidePerimeter = true;
    float timeOutsidePerimeter;

    void Start() {
        // VehicleSpawn scans this list to decide whether its spawn point is blocked.
        VehicleHandler.instance.Vehicles.Add(this);
    }

    public void ApplyDamage(float damage)
    {
        // AllBuffered runs the call on every client, this one included, and replays it to players
        // who join later.
        photonView.RPC("GetVehicleDamage", PhotonTargets.AllBuffered, damage);
    }

    public void ApplyDamage(float damage,PhotonPlayer damager)
    {
        photonView.RPC("GetVehicleDamage", PhotonTargets.AllBuffered, damage,damager);
    }

    /// <summary>
    /// This overload applies damage even when nobody is inside the vehicle.
    /// </summary>
    [PunRPC] public void GetVehicleDamage(float damage)
    {
        VehicleBehaviour vBehaviour = GetComponent<VehicleBehaviour>();
        HelicopterBehaviour heliBehaviour = GetComponent<HelicopterBehaviour>();

        Health -= damage;

        if (vBehaviour != null && vBehaviour.photonView.isMine && vBehaviour.IsBeingDriven)
            bloodyScreenFade = 2;

        if (heliBehaviour != null && heliBehaviour.photonView.isMine && heliBehaviour.IsBeingDriven)
            bloodyScreenFade = 2;

        // Runs on every receiving client; more damage after zero repeats this teardown.
        if (Health <= 0)
        {
            if (vBehaviour != null)
            {
                if(vBehaviour.origin!=null)
                    vBehaviour.origin.NotifyVehicleDestroyed();

                

                if (vBehaviour.PlayerInside != null)
                {
                    vBehaviour.PlayerInside.GetComponent<PlayerNetworkController>().photonView.RPC("HideBody", PhotonTargets.All);
                    // The occupant dies from 10000 damage without a ragdoll and is then detached
                    // from the vehicle.
                    vBehaviour.PlayerInside.GetComponent<PlayerDamage>().TotalDamageWithoutRagdoll(10000);
                    vBehaviour.ExitVehicle();
                }

                RoomMultiplayerMenu.instance.RemoveActiveVehicle(vBehaviour.kind.name);
            }
            if (heliBehaviour != null)
            {
                if(heliBehaviour.origin!=null)
                    heliBehaviour.origin.NotifyVehicleDestroyed();

                if (heliBehaviour.PlayerInside != null)
                {
                    heliBehaviour.PlayerInside.GetComponent<PlayerNetworkController>().photonView.RPC("HideBody", PhotonTargets.All);
                    heliBehaviour.PlayerInside.GetComponent<PlayerDamage>().TotalDamageWithoutRagdoll(10000);
                    heliBehaviour.ExitVehicle();
                }


                RoomMultiplayerMenu.instance.RemoveActiveVehicle(heliBehaviour.kind.name);
            }

            // Only the owner spawns the wreck prefab here and network-destroys the vehicle for all
            // clients.
            if (!FinalDamageCalledAlready && photonView.isMine) {
				if (VehicleDeadRagdoll != null)
					PhotonNetwork.Instantiate (VehicleDeadRagdoll.name, transform.position, Quaternion.identity, 0);

                FinalDamageCalledAlready = true;
                PhotonNetwork.Destroy (this.gameObject);
			}
        }
    }

    [PunRPC]
    public void GetVehicleDamage(float damage,PhotonPlayer damager)
    {
        VehicleBehaviour vBehaviour = GetComponent<VehicleBehaviour>();
        HelicopterBehaviour heliBehaviour = GetComponent<HelicopterBehaviour>();

        // Only the attacker's client raises the hit marker, and only when the target is being
        // driven.
        if (PhotonNetwork.player.ID == damager.ID)
        {
            if (vBehaviour != null && vBehaviour.IsBeingDriven)
                hitMarkFade = 2;

            if (heliBehaviour != null && heliBehaviour.IsBeingDriven)
                hitMarkFade = 2;
        }

        // Attributed hits on an empty vehicle or helicopter stop here, after the hit-marker step,
        // leaving health unchanged.
        if(vBehaviour!=null && vBehaviour.PlayerInside==null)
        {
            return;
        }

        if (heliBehaviour != null && heliBehaviour.PlayerInside == null)
        {
            return;
        }

        Health -= damage;

        if (vBehaviour != null && vBehaviour.photonView.isMine && vBehaviour.IsBeingDriven)
            bloodyScreenFade = 2;

        if (heliBehaviour != null && heliBehaviour.photonView.isMine && heliBehaviour.IsBeingDriven)
            bloodyScreenFade = 2;

        if (Health <= 0)
        {
            if (vBehaviour != null)
            {
                if(vBehaviour.origin!=null)
                    vBehaviour.origin.NotifyVehicleDestroyed();

                if (vBehaviour.PlayerInside != null)
                {
                    vBehaviour.PlayerInside.GetComponent<PlayerNetworkController>().photonView.RPC("HideBody", PhotonTargets.All);
                    // Passing the damager credits the occupant's death to the attacking player.
                    vBehaviour.PlayerInside.GetComponent<PlayerDamage>().TotalDamageWithoutRagdoll(10000, damager);
                    vBehaviour.ExitVehicle();
                }

                RoomMultiplayerMenu.instance.RemoveActiveVehicle(vBehaviour.kind.name);
            }
            if (heliBehaviour != null)
            {
                if (heliBehaviour.PlayerInside != null)
                {
                    heliBehaviour.PlayerInside.GetComponent<PlayerNetworkController>().photonView.RPC("HideBody", PhotonTargets.All);
                    heliBehaviour.PlayerInside.GetComponent<PlayerDamage>().TotalDamageWithoutRagdoll(10000, damager);
                    heliBehaviour.ExitVehicle();
                }

                if (heliBehaviour.origin != null)
                    heliBehaviour.origin.NotifyVehicleDestroyed();

                RoomMultiplayerMenu.instance.RemoveActiveVehicle(heliBehaviour.kind.name);
            }

            if (!FinalDamageCalledAlready && photonView.isMine) {
				if (VehicleDeadRagdoll != null)
					PhotonNetwork.Instantiate (VehicleDeadRagdoll.name, transform.position, Quaternion.identity, 0);

                FinalDamageCalledAlready = true;
                PhotonNetwork.Destroy (this.gameObject);
			}
        }
    }

    void Update()
    {
        // Frame-rate dependent decay: at 60 fps each frame keeps about 96.7% of the value, so 2
        // drops below 1 after about 0.35 s and to near 0.1 after 1.5 s.
        hitMarkFade = Mathf.Lerp(hitMarkFade, 0, Time.deltaTime * 2);
        bloodyScreenFade = Mathf.Lerp(bloodyScreenFade, 0, Time.deltaTime * 2);

        if (!InsidePerimeter && photonView.isMine)
        {
            timeOutsidePerimeter += Time.deltaTime;

            // From the limit onward the occupant is killed and ejected on every frame while still
            // outside; the empty catch discards any exception, such as when nobody is inside.
            if(timeOutsidePerimeter >= GameResources.instance.OutOfPerimeterSeconds)
            {
                try
                {
                    if (GetComponent<VehicleBehaviour>() != null)
                    {
                        GetComponent<VehicleBehaviour>().PlayerInside.GetComponent<PlayerDamage>().TotalDamage(100000);
                        GetComponent<VehicleBehaviour>().ExitVehicle();
                    }

                    if(GetComponent<HelicopterBehaviour>() != null)
                    {
                        GetComponent<HelicopterBehaviour>().PlayerInside.GetComponent<PlayerDamage>().TotalDamage(100000);
                        GetComponent<HelicopterBehaviour>().ExitVehicle();
                    }
                }
                catch { }
            }
        }
    }

    public void OnTriggerExit(Collider c)
    {
        // Remote copies ignore triggers, so only the owner shows the warning and runs the timer.
        if(!photonView.isMine)
        {
            return;
        }

        if(c.name=="PERIMETER")
        {
            IngameFeedback.instance.ShowFeedbackWithCounting("OUT OF BATTLE PERIMETER. GO BACK OR YOU WILL DIE.", 10f);
            InsidePerimeter = false;
        }
    }

    public void OnTriggerEnter(Collider c)
    {
        if(!photonView.isMine)
        {
            return;
        }

        if(c.name=="PERIMETER")
        {
            IngameFeedback.instance.CloseFeedback();
            timeOutsidePerimeter = 0f;
            // Re-entering clears the warning and restarts the count from zero.
            InsidePerimeter = true;
        }
    }

    void OnGUI()
    {
        Rect _lblRect = new Rect(Screen.width - 110, Screen.height - 55, 100, 45);

        // The owner sees the red overlay; every other client draws a 26-pixel hit marker centered
        // on screen instead.
        if (photonView.isMine) {
            GUI.skin = guiSKin;
            GUI.color = new Color(1, 1, 1, .9f);
            GUI.depth = 10;

            GUI.color = new Color(1, 1, 1, bloodyScreenFade);
            if (bloodyScreen != null)
                GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), bloodyScreen, ScaleMode.StretchToFill);

            GUI.color = new Color(1, 1, 1, .9f);
        } else {
            GUI.color = new Color(1, 1, 1, hitMarkFade);
            if (hitMarkTexture != null)
                GUI.DrawTexture(new Rect(Screen.width / 2 - 13, Screen.height / 2 - 13, 26, 26), hitMarkTexture, ScaleMode.StretchToFill);
        }
            
    }

    void OnDestroy()
    {
        // Unity's object test is also false for a destroyed handler, so no call reaches a handler
        // already torn down.
        if (VehicleHandler.instance)
            VehicleHandler.instance.Vehicles.Remove(this);
    }
}
