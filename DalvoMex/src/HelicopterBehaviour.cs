/*
 * Drives one helicopter for its occupant and mirrors it on other clients. Update sends control to
 * Local when the game is single-player or this client owns the PhotonView, and to Remote
 * otherwise. Local reads input to switch weapons, fires at a camera raycast and runs ammo
 * cooldowns. Remote eases toward values received in OnPhotonSerializeView and replays shots from
 * the synced IsShooting flag. EnterVehicle and ExitVehicle (or ForceExitVehicle) move the local
 * player in and out by reconfiguring the shared VehicleDetector, AmmoDisplay and interface
 * singletons. Buffered RPCs then clear PlayerInside on every client.
 */
using System.Collections;
using System.Collections.Generic;
using DalvoMex.Utilities.Unity.Singleton;
using UnityEngine;
using UnityEngine.AI;

public class HelicopterBehaviour : Photon.MonoBehaviour
{
    public GameObject Ui;
    /// <summary>
    /// Enabled only while a single-player helicopter is not driven and disabled while it is, as set
    /// in Update.
    /// </summary>
    public NavMeshObstacle nmo;
    public bool singleplayer;
    /// <summary>
    /// Fetched in Start only in single-player, and toggled on while driven and off while parked; in
    /// multiplayer it stays null.
    /// </summary>
    SinglePlayerDamage spd;
    public float navMeshStoppingDist = 5f;
    Rigidbody r;
    HelicopterController controller;

    [HideInInspector]
    public VehicleSpawn origin;

    public bool IsBeingDriven = false;

    /// <summary>
    /// Seconds accumulated toward CurWeapon.FireRate. Local and Remote both use it, and each volley
    /// resets it to zero.
    /// </summary>
    float timer;
    /// <summary>
    /// Seconds since EnterVehicle zeroed it. Local accepts E as an exit key only once this reaches
    /// 0.5, so exiting needs a press at least half a second after entering.
    /// </summary>
    float EnterTimer;
    public float ShootingCooldown = 1f;

    public Transform[] ShootingPoints;

    public VehicleWeaponSet CurWeapon;
    public List<VehicleWeaponSet> Weapons = new List<VehicleWeaponSet>();

    public GameObject PlayerInside;

    /// <summary>
    /// Grows by Time.deltaTime in every Update.
    /// </summary>
    float timeSinceCreation = 0f;

    private void Awake()
    {
        // In single-player, the object is destroyed when ConnectMenu.enemyType equals that string,
        // and the Rigidbody and controller are then never cached.
        if(singleplayer && ConnectMenu.instance.enemyType == "ImZombie")
            Destroy(this.gameObject);
        else
        {
            r             = GetComponent <Rigidbody>();
            controller    = GetComponent<HelicopterController>();
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.cyan;
        // Marks the camera anchor: the offsets move it back along forward, left along right and up
        // along world up. For example, forward 10, horizontal 0 and vertical 3 put the sphere 10
        // units behind and 3 above the pivot.
        Gizmos.DrawWireSphere(transform.position - transform.forward * CameraForwardOffset -
                              transform.right * CameraHorizontalOffset + Vector3.up * CameraVerticalOffset, 1f);

        // A 15-unit line from the anchor along the helicopter's forward shows the view direction.
        Gizmos.DrawLine(
            transform.position - transform.forward * CameraForwardOffset - transform.right * CameraHorizontalOffset +
            Vector3.up * CameraVerticalOffset,
            transform.position - transform.forward * CameraForwardOffset - transform.right * CameraHorizontalOffset +
            Vector3.up * CameraVerticalOffset + transform.forward * 15f);
    }

    public AudioClip[] HitClips;

    public string teamName;
    public VehicleKind kind;
    private void Start()
    {
        // The first weapon is selected by default. With an empty list CurWeapon keeps its
        // Inspector value.
        if (Weapons.Count > 0)
        {
            CurWeapon = Weapons[0];
        }

        // Tags the shared VehicleKind with this object so other code can find the actor.
        kind.actor = this.gameObject;
        if (singleplayer)
        {
            spd = GetComponent<SinglePlayerDamage>();
        }

        // Update needs both of these: it disables ips and damages through vd when a driven
        // helicopter loses its occupant.
        vd = GetComponent<VehicleDamage>();
        ips = GetComponent<IdleProximityScanner>();
    }

    /// <summary>
    /// Passed to VehicleDetector in EnterVehicle to place the chase camera, and drawn by
    /// OnDrawGizmos.
    /// </summary>
    public float CameraForwardOffset = 0f;
    public float CameraHorizontalOffset = 0f;
    public float CameraVerticalOffset = 0f;

    /// <summary>
    /// Copied to VehicleDetector's Alt fields on entry. This class reads them nowhere else.
    /// </summary>
    public float AltCameraForwardOffset = 0f;
    public float AltCameraHorizontalOffset = 0f;
    public float AltCameraVerticalOffset = 0f;
    private VehicleDamage vd;
    private IdleProximityScanner ips;

    // Update is called once per frame
    void Update()
    {
        timeSinceCreation += Time.deltaTime;

        // PlayerInside is cleared by the NotifyExitVehicle RPC. If it is null while the helicopter
        // still counts as driven, the helicopter is disabled from scanning and given a large
        // damage amount, and the frame ends there.
        if (IsBeingDriven && PlayerInside == null)
        {
            IsBeingDriven = false;
            ips.enabled = false;
            vd.enabled = true;
            vd.ApplyDamage(10000000000f);
            return;
        }

        // In single-player the damage component is active only while driven, and the obstacle only
        // while parked. Local then runs every frame regardless.
        if (singleplayer)
        {
            if (singleplayer && PlayerInside != null && IsBeingDriven == true)
            {
                spd.enabled = true;
                nmo.enabled = false;
            }
            else if (singleplayer && IsBeingDriven == false)
            {
                nmo.enabled = true;
                spd.enabled = false;
            }
            Local();
        }
        else if(photonView.isMine)
        {
            Local();
        }
        else
        {
            Remote();
        }
    }

    /// <summary>
    /// Counts only after the first entry in multiplayer. EnterVehicle resets it.
    /// </summary>
    private float timeWithoutPlayerInside = 0f;
    /// <summary>
    /// Set by EnterVehicle. It keeps the inactivity timer from running on a helicopter that has
    /// never been entered.
    /// </summary>
    public bool PlayerEnteredAtLeastOneTime = false;
    /// <summary>
    /// Synced to other clients, where Remote spawns local copies of the shots while it is true.
    /// </summary>
    bool IsShooting = false;

    /// <summary>
    /// Synced to other clients. Remote reads Weapons at this index every frame.
    /// </summary>
    int CurrentWeaponIndex = 0;
    /// <summary>
    /// Aim target for projectiles, updated by the camera raycast and sent to other clients.
    /// </summary>
    Vector3 lastHitPoint;
    public Renderer ModelRenderer;
    public void Local()
    {
        // Constraints are released each frame. The parked branch below may freeze them again when
        // grounded.
        r.constraints = RigidbodyConstraints.None;
        if (IsBeingDriven == true)
        {
            r.constraints = RigidbodyConstraints.None;
            EnterTimer += Time.deltaTime;
            // Cursor lock, exit and firing all require single-player or IngameInterface.curScreen
            // equal to -1.
            if (singleplayer || IngameInterface.instance.curScreen == -1)
            {
                GameResources.instance.CursorLocked = true;
            }
            if (CFInput.GetKeyDown(KeyCode.E) && EnterTimer >= 0.5f)
            {
                if (singleplayer || IngameInterface.instance.curScreen == -1)
                {
                    ExitVehicle();
                }
            }

            // Keeps only the camera's yaw and roll, with pitch zeroed, so CameraReference stays
            // level with the horizon.
            CameraReference.rotation = Quaternion.Euler(new Vector3(0, Camera.main.transform.eulerAngles.y, Camera.main.transform.eulerAngles.z));

            for (int i = 0; i < Weapons.Count; i++)
            {
                // Keys "1", "2", and so on select weapon 0, 1, and so on. Pressing the key of the
                // current weapon does nothing.
                if (Input.GetKeyDown((i + 1).ToString()) && CurrentWeaponIndex != i && Weapons[i] != null)
                {
                    CurWeapon = Weapons[i];
                    CurrentWeaponIndex = i;
                    AmmoDisplay.instance.SetGunColor(i);
                }
            }
            // Stepping past the first or last weapon makes the list indexer throw, and the empty
            // catch leaves the weapon as it was. A throw in the first check also skips the second
            // check for that frame.
            try
            {
                // M and N use GetKey, so holding one steps one weapon per frame. For example, from
                // index 0 of two weapons, M selects 1 and the next frame throws and stops there.
                if (CFInput.GetAxis("Mouse ScrollWheel") > 0f || CFInput.GetKey(KeyCode.M))
                {
                    int i = CurrentWeaponIndex + 1;
                    if (Weapons[i] != null)
                    {
                        if (Weapons[i] != null)
                        {
                            CurWeapon = Weapons[i];
                        }
                        AmmoDisplay.instance.SetGunColor(i);
                        CurrentWeaponIndex = i;
                    }
                    else
                    {
                        i = CurrentWeaponIndex;
                    }
                }
            if (CFInput.GetAxis("Mouse ScrollWheel") < 0f || CFInput.GetKey(KeyCode.N))
                {
                    int i = CurrentWeaponIndex - 1;
                    if (Weapons[i] != null)
                    {
                        if (Weapons[i] != null)
                        {
                            CurWeapon = Weapons[i];
                        }
                        AmmoDisplay.instance.SetGunColor(i);
                        CurrentWeaponIndex = i;
                    }
                    else
                    {
                        i = CurrentWeaponIndex;
                    }
                }
            }
            catch
            {

            }

            // Counts down on every driven frame, including past zero. Firing is allowed once it is
            // at or below zero.
            CurWeapon.CurCooldown -= Time.deltaTime;

            if (Weapons.Count > 0 && CFInput.GetMouseButton(0))
            {
                if (singleplayer || IngameInterface.instance.curScreen == -1)
                {
                    // The cooldown gates both the raycast and the fire-rate timer, so neither
                    // advances during a reload.
                    if (CurWeapon.CurCooldown <= 0f)
                    {
                        IsShooting = true;

                        RaycastHit hit;
                        // The shot starts slightly above the camera. lastHitPoint keeps its old
                        // value when the ray hits nothing, so projectiles then aim at the previous
                        // hit point.
                        if (Physics.Raycast(Camera.main.transform.position + Camera.main.transform.up * 0.15f, Camera.main.transform.forward * 100f, out hit, Mathf.Infinity))
                            lastHitPoint = hit.point;

                        // The timer grows only while the button is held. With FireRate 0.2 at 60
                        // frames per second, a volley leaves about every 12 frames.
                        timer += Time.deltaTime;
                        if (timer >= CurWeapon.FireRate)
                        {
                            if (!singleplayer)
                            {
                                // Local-only projectiles show no damage on other clients by
                                // themselves. Those clients rebuild them in Remote from the synced
                                // IsShooting and lastHitPoint.
                                if (!CurWeapon.InstantiateOverNetwork)
                                {
                                    IsShooting = true;
                                    StartCoroutine(AnimateMuzzleFlash());
                                    for (int i = 0; i < CurWeapon.ShootPos.Length; i++)
                                    {
                                        GameObject proj = Instantiate(CurWeapon.Projectile,
                                            CurWeapon.ShootPos[i].position,
                                            Quaternion.LookRotation(lastHitPoint - CurWeapon.ShootPos[i].position));

                                        // Makes the projectile ignore every collider under this
                                        // object's root, so it does not hit the helicopter that
                                        // fired it. Any exception is swallowed so sound and ammo
                                        // counting still happen.
                                        try
                                        {
                                            foreach (var item in gameObject.transform.root.GetComponentsInChildren<Collider>())
                                            {
                                                Physics.IgnoreCollision(item, proj.GetComponent<Collider>());
                                            }
                                        }
                                        catch
                                        {
                                            
                                        }
                                        Audio.instance.PlaySound(CurWeapon.clip, 1f, CurWeapon.ShootPos[i].position);
                                        // Only these locally created copies get doDamage; the
                                        // copies Remote makes on other clients never do.
                                        if (proj.GetComponent<Bullet>() != null)
                                            proj.GetComponent<Bullet>().doDamage = true;

                                        // Ammo counts once per shoot point, so a weapon with two
                                        // ShootPos spends 2 per volley.
                                        CurWeapon.CurAmmoSpent += 1;
                                    }
                                }

                                else
                                {
                                    // IsShooting stays false here: PhotonNetwork.Instantiate
                                    // already creates the projectile for every client, and a true
                                    // flag would make Remote spawn extra copies.
                                    IsShooting = false;
                                    StartCoroutine(AnimateMuzzleFlash());
                                    for (int i = 0; i < CurWeapon.ShootPos.Length; i++)
                                    {

                                        GameObject proj = PhotonNetwork.Instantiate(CurWeapon.Projectile.name,
                                            CurWeapon.ShootPos[i].position, Quaternion.LookRotation(lastHitPoint - CurWeapon.ShootPos[i].position),0);

                                        foreach (var item in gameObject.transform.root.GetComponentsInChildren<Collider>())
                                        {
                                            Physics.IgnoreCollision(item, proj.GetComponent<Collider>());
                                        }

                                        CurWeapon.CurAmmoSpent += 1;
                                    }
                                }

                                timer = 0f;
                            }
                            else
                            {
                                IsShooting = true;
                                StartCoroutine(AnimateMuzzleFlash());

                                for (int i = 0; i < CurWeapon.ShootPos.Length; i++)
                                {
                                    GameObject proj = Instantiate(CurWeapon.Projectile,
                                        CurWeapon.ShootPos[i].position,
                                        Quaternion.LookRotation(lastHitPoint - CurWeapon.ShootPos[i].position));


                                    // Only the single-player path marks projectiles as fired by
                                    // the player.
                                    if(proj.GetComponent<Bullet>())
                                        proj.GetComponent<Bullet>().firedByPlayer = true;

                                    try
                                    {
                                        foreach (var item in gameObject.transform.root.GetComponentsInChildren<Collider>())
                                        {
                                            Physics.IgnoreCollision(item, proj.GetComponent<Collider>());
                                        }
                                    }
                                    catch
                                    {

                                    }

                                    Audio.instance.PlaySound(CurWeapon.clip, 1f, CurWeapon.ShootPos[i].position);

                                    if (proj.GetComponent<Bullet>() != null)
                                        proj.GetComponent<Bullet>().doDamage = true;

                                    CurWeapon.CurAmmoSpent += 1;
                                }
                            }
                            timer = 0f;
                        }

                        // Checked only while the cooldown is over. For example,
                        // AmmoToSpendTilCooldown 20 with two shoot points triggers the reload
                        // after 10 volleys. The non-zero CurCooldown then blocks this check until
                        // the reload time has passed.
                        if (CurWeapon.CurAmmoSpent >= CurWeapon.AmmoToSpendTilCooldown)
                        {
                            CurWeapon.CurCooldown = CurWeapon.Cooldown;
                            StartCoroutine(ReloadTransition(CurWeapon.Cooldown));
                        }
                    }
                    else
                    {
                        IsShooting = false;
                    }
                }
                else
                {
                    IsShooting = false;
                }
            }
            else
            {
                IsShooting = false;
            }
        }
        else
        {
            if (!singleplayer)
            {
                // In multiplayer, after the first entry, a helicopter left empty for more than 10
                // seconds gets damage on every frame from then on, until someone enters again.
                if (PlayerEnteredAtLeastOneTime)
                {
                    timeWithoutPlayerInside += Time.deltaTime;
                    if (timeWithoutPlayerInside > 10f)
                    {
                        Debug.Log("Destroying Vehicle because of inactivity");
                        GetComponent<VehicleDamage>().ApplyDamage(999999f);
                    }
                }
            }
            // The engine sound is stopped on each frame that no one is driving.
            GetComponent<AudioSource>().Stop();

            // A grounded, parked helicopter is fully frozen so it cannot drift. An airborne one
            // stays free to fall.
            if (IsOnGround())
                r.constraints = RigidbodyConstraints.FreezeAll;
            else
                r.constraints = RigidbodyConstraints.None;
        }
    }

    /// <summary>
    /// Selects weapon slot i the same way the scroll and M/N paths do, highlighting it through
    /// AmmoDisplay.SetGunColor. There is no catch around the indexer here.
    /// </summary>
    public void TouchSwitchWeapon(int i)
    {
        if (Weapons[i] != null)
        {
            if (Weapons[i] != null)
            {
                CurWeapon = Weapons[i];
            }
            AmmoDisplay.instance.SetGunColor(i);
            CurrentWeaponIndex = i;
        }
        else
        {
            i = CurrentWeaponIndex;
        }
    }

    public AudioClip ReloadClip;
    /// <summary>
    /// Plays the reload sound, loud for the local driver in multiplayer and quiet otherwise. It
    /// shows the reloading sprite for the cooldown time, then resets the spent count of the weapon
    /// that started the reload.
    /// </summary>
    IEnumerator ReloadTransition(float time)
    {
        VehicleWeaponSet weapon = CurWeapon;
        // Full volume only for the multiplayer client whose PhotonView owns PlayerInside. Every
        // other case, single-player included, plays at 0.1.
        if (!singleplayer && PlayerInside.GetComponent<PhotonView>().isMine)
        {
            Audio.instance.PlaySound(ReloadClip, 1f, transform.position);
        }
        else
        {
            Audio.instance.PlaySound(ReloadClip, 0.1f, transform.position);
        }

        if (!singleplayer)
            IngameInterface.instance.ReloadingSprite.enabled = true;
        else
            SinglePlayerGameManager.Instance.ReloadingSprite.enabled = true;
        // Waits the same time that Local put into CurCooldown, so the spent count resets about
        // when firing is allowed again.
        yield return new WaitForSeconds(time);
        weapon.CurAmmoSpent = 0;
        
        if (!singleplayer)
            IngameInterface.instance.ReloadingSprite.enabled = false;
        else
            SinglePlayerGameManager.Instance.ReloadingSprite.enabled = false;
    }

    public void OnPopupHidden()
    {

    }

    bool IsOnGround()
    {
        RaycastHit hit;
        // The ray starts 0.25 above the pivot along the helicopter's up and reaches 0.5 down. It
        // therefore finds anything within 0.25 below the pivot: ground 0.1 below gives a hit at
        // 0.35.
        if (Physics.Raycast(transform.position + transform.up * 0.25f, Vector3.down, out hit, 0.5f))
            return true;
        
        return false;
    }

    public void Remote()
    {
        if (!singleplayer)
        {
            // Proxies are frozen so physics does not fight the position set by interpolation.
            r.constraints = RigidbodyConstraints.FreezeAll;

            // CurWeapon follows the synced index, so fire rate, projectiles and muzzle flashes
            // match the owner's weapon.
            CurWeapon = Weapons[CurrentWeaponIndex];

            if (IsBeingDriven)
            {
                if (!GetComponent<AudioSource>().isPlaying)
                {
                    GetComponent<AudioSource>().Play();
                }
                // Moves 5 times deltaTime of the remaining gap each frame, about 8% at 60 frames
                // per second, so proxies trail the owner smoothly.
                gameObject.transform.position = Vector3.Lerp(transform.position, remotePos, 5f * Time.deltaTime);
                gameObject.transform.rotation = Quaternion.Lerp(transform.rotation, remoteRot, 5f * Time.deltaTime);
            }
            else
            {
                
                // A parked proxy eases only its position, takes the owner's velocity as received,
                // and keeps its rotation.
                controller.EngineForce = 0.0f;
                gameObject.transform.position = Vector3.Lerp(transform.position, remotePos, 5f * Time.deltaTime);

                r.velocity = remoteVel;
            }

            if (IsShooting)
            {
                timer += Time.deltaTime;
                if (timer >= CurWeapon.FireRate)
                {
                    // Only weapons that are not network-instantiated are rebuilt here. Network
                    // projectiles already exist on every client.
                    if (!CurWeapon.InstantiateOverNetwork)
                    {
                        for (int i = 0; i < CurWeapon.ShootPos.Length; i++)
                        {
                            GameObject proj = Instantiate(CurWeapon.Projectile,
                                CurWeapon.ShootPos[i].position,
                                Quaternion.LookRotation(lastHitPoint - CurWeapon.ShootPos[i].position));

                            // On proxies, self-collision is ignored only for a weapon named "rpg"
                            // (case-insensitive).
                            if (CurWeapon.Name.ToLower() == "rpg")
                            {
                                foreach (var item in gameObject.transform.root.GetComponentsInChildren<Collider>())
                                {
                                    Physics.IgnoreCollision(item, proj.GetComponent<Collider>());
                                }
                            }

                            // Replayed shots play quietly, at volume 0.1.
                            Audio.instance.PlaySound(CurWeapon.clip, 0.1f, CurWeapon.ShootPos[i].position);

                        }
                    }
                    StartCoroutine(AnimateMuzzleFlash());
                    timer = 0f;
                }
            }
        }
    }

    public void EnterVehicle()
    {
        // The entry flag enables the inactivity timer in Local, and IsBeingDriven switches Update
        // into the driving branch.
        PlayerEnteredAtLeastOneTime = true;
        VehicleDetector.instance.CurrentVehicle = transform;
        VehicleDetector.instance.mode = CameraMode.HelicopterChase;
        VehicleDetector.instance.VehicleForwardOffset = CameraForwardOffset;
        VehicleDetector.instance.VehicleHorizontalOffset = CameraHorizontalOffset;
        VehicleDetector.instance.VehicleVerticalOffset = CameraVerticalOffset;
        VehicleDetector.instance.AltVehicleForwardOffset = AltCameraForwardOffset;
        VehicleDetector.instance.AltVehicleHorizontalOffset = AltCameraHorizontalOffset;
        VehicleDetector.instance.AltVehicleVerticalOffset = AltCameraVerticalOffset;
        IsBeingDriven = true;
        AmmoDisplay.instance.CurrentVehicle = gameObject;
        AmmoDisplay.instance.mode = AmmoDisplayMode.Vehicle;
        EnterTimer = 0f;
        timeWithoutPlayerInside = 0f;
        GameResources.instance.CursorLocked = true;
        GetComponent<AudioSource>().Play();
        // The engine audio starts at pitch 0. This class never raises the pitch.
        GetComponent<AudioSource>().pitch = .0f;

        // Whether SinglePlayerGameManager exists decides which interface shows the crosshair.
        if (!SinglePlayerGameManager.Instance)
            IngameInterface.instance.ShowCrosshair(CrossHair);
        else
            SinglePlayerGameManager.Instance.ShowCrosshair(CrossHair);

        if (SinglePlayerGameManager.Instance == null)
        {
            if (IsBeingDriven && PlayerInside != null)
            {

                // In multiplayer, if PlayerInside is already set and its PhotonView is not owned
                // by this client, the local player is sent straight back out through
                // ForceExitVehicle.
                if (!PlayerInside.GetComponent<PhotonView>().isMine)
                {
                    ForceExitVehicle();
                }
            }
        }

        // The vehicle UI is shown only after all of the above. Both exit paths that hide it are in
        // ExitVehicle.
        Ui.SetActive(true);
    }

    [PunRPC]
    public void StopAudios()
    {
        // Stops every AudioSource on this object and its children. It is run on all clients
        // through the RPC in the exit methods.
        AudioSource[] sources = GetComponentsInChildren<AudioSource>();
        foreach (AudioSource s in sources)
        {
            s.Stop();
        }
    }

    public void ExitVehicle()
    {
        if (!singleplayer)
        {
            photonView.RPC("StopAudios", PhotonTargets.All);


            // Only the owning client restores the player. Other clients only reset the layer.
            if (photonView.isMine)
            {
                GameResources.instance.CursorLocked = true;
                VehicleDetector.instance.GetComponentInParent<PlayerNetworkController>().vehicleTransitionTimer = 0f;
                VehicleDetector.instance.mode = CameraMode.FPS;
                VehicleDetector.instance.transform.localPosition = VehicleDetector.instance.OriginalPos;
                // The player is placed 2 units up and 5 units to the helicopter's left. The
                // TeleportPosition RPC below sends the same point.
                VehicleDetector.instance.controller.gameObject.transform.position =
                    transform.position + Vector3.up * 2f - transform.right * 5f;
                VehicleDetector.instance.controller.enabled = true;
                VehicleDetector.instance.transform.rotation = VehicleDetector.instance.controller.transform.rotation;
                VehicleDetector.instance.GetComponent<FPSMouseLook>().enabled = true;
                IsBeingDriven = false;

                // Buffered RPCs are also delivered to clients that join later, so they see the
                // player at the exit point.
                VehicleDetector.instance.transform.GetComponentInParent<PlayerNetworkController>().photonView.RPC("TeleportPosition", PhotonTargets.AllBuffered, transform.position + Vector3.up * 2f - transform.right * 5f);
                GameResources.instance.CursorLocked = true;
                AmmoDisplay.instance.CurrentVehicle = null;
                AmmoDisplay.instance.mode = AmmoDisplayMode.Player;
                Settings.instance.Sensitivity = Settings.instance.OriginalSensitivity;
                gameObject.layer = 0;
                controller.EngineForce = 0f;
                IsShooting = false;
                VehicleDetector.instance.CurrentVehicle = null;
                IngameInterface.instance.HideCrosshair();
                // Clears PlayerInside on every client. Because IsBeingDriven is already false
                // here, Update's null-occupant check does not fire on this client.
                photonView.RPC("NotifyExitVehicle", PhotonTargets.AllBuffered);

                AmmoDisplay.instance.SetGuns();
                // Selects weapon slot 2 on the player's weapon manager, after SetGuns has switched
                // the ammo display back.
                AmmoDisplay.instance.weaponManager.TouchSwitchWeapon(2);
                IngameInterface.instance.ReloadingSprite.enabled = false;
                Ui.SetActive(false);
            }
            else
            {
                gameObject.layer = 0;
            }
        }
        else
        {
            GameResources.instance.CursorLocked = true;
            VehicleDetector.instance.mode = CameraMode.FPS;
            VehicleDetector.instance.transform.localPosition = VehicleDetector.instance.OriginalPos;
            VehicleDetector.instance.controller.gameObject.transform.position =
                transform.position + Vector3.up * 2f - transform.right * 5f;
            VehicleDetector.instance.controller.enabled = true;
            VehicleDetector.instance.transform.rotation = VehicleDetector.instance.controller.transform.rotation;
            VehicleDetector.instance.transform.root.GetComponent<FPSMouseLook>().enabled = true;
            IsBeingDriven = false;
            // Single-player skips the RPCs and teleports through VehicleDetector directly, with
            // the mouse look found on the detector's root.
            VehicleDetector.instance.TeleportPosition(transform.position + Vector3.up * 2f - transform.right * 5f);
            GameResources.instance.CursorLocked = true;
            AmmoDisplay.instance.CurrentVehicle = null;
            AmmoDisplay.instance.mode = AmmoDisplayMode.Player;
            Settings.instance.Sensitivity = Settings.instance.OriginalSensitivity;
            gameObject.layer = 0;
            controller.EngineForce = 0f;
            IsShooting = false;
            VehicleDetector.instance.CurrentVehicle = null;
            SinglePlayerGameManager.Instance.HideCrosshair();
            AmmoDisplay.instance.SetGuns();
            AmmoDisplay.instance.weaponManager.TouchSwitchWeapon(2);
            Ui.SetActive(false);

            // Turns the proximity scanner back on once the helicopter is parked in single-player.
            ips.enabled = true;
        }
    }

    /// <summary>
    /// Runs the same steps as the owner path of multiplayer ExitVehicle, without the
    /// photonView.isMine check. It leaves out SetGuns, the weapon switch, the reloading sprite and
    /// hiding Ui.
    /// </summary>
    public void ForceExitVehicle()
    {
        photonView.RPC("StopAudios", PhotonTargets.All);

        GameResources.instance.CursorLocked = true;
        VehicleDetector.instance.GetComponentInParent<PlayerNetworkController>().vehicleTransitionTimer = 0f;
        VehicleDetector.instance.mode = CameraMode.FPS;
        VehicleDetector.instance.transform.localPosition = VehicleDetector.instance.OriginalPos;
        VehicleDetector.instance.controller.gameObject.transform.position =
            transform.position + Vector3.up * 2f - transform.right * 5f;
        VehicleDetector.instance.controller.enabled = true;
        VehicleDetector.instance.transform.rotation = VehicleDetector.instance.controller.transform.rotation;
        VehicleDetector.instance.GetComponent<FPSMouseLook>().enabled = true;
        IsBeingDriven = false;

        VehicleDetector.instance.transform.GetComponentInParent<PlayerNetworkController>().photonView.RPC("TeleportPosition", PhotonTargets.AllBuffered, transform.position + Vector3.up * 2f - transform.right * 5f);
        GameResources.instance.CursorLocked = true;
        AmmoDisplay.instance.CurrentVehicle = null;
        AmmoDisplay.instance.mode = AmmoDisplayMode.Player;
        Settings.instance.Sensitivity = Settings.instance.OriginalSensitivity;
        gameObject.layer = 0;
        controller.EngineForce = 0f;
        IsShooting = false;
        VehicleDetector.instance.CurrentVehicle = null;
        IngameInterface.instance.HideCrosshair();
        photonView.RPC("NotifyExitVehicle", PhotonTargets.AllBuffered);
    }

    [PunRPC]
    public void NotifyExitVehicle()
    {
        // Called through buffered RPCs, so every client, including later joiners, drops the
        // occupant.
        PlayerInside = null;
    }

    public Transform CameraReference;
    public Sprite CrossHair;

    IEnumerator AnimateMuzzleFlash()
    {
        // Shows all of the current weapon's flashes for 0.1 seconds. CurWeapon is read again after
        // the wait, so the flashes turned off are those of whichever weapon is current then.
        if (CurWeapon.MuzzleFlashes.Length > 0)
        {
            for (int i = 0; i < CurWeapon.MuzzleFlashes.Length; i++)
            {
                CurWeapon.MuzzleFlashes[i].SetActive(true);
            }

            yield return new WaitForSeconds(0.1f);

            for (int i = 0; i < CurWeapon.MuzzleFlashes.Length; i++)
            {
                CurWeapon.MuzzleFlashes[i].SetActive(false);
            }
        }
    }

    // for photon networking =======================================================
    Vector3 remotePos;
    Vector3 remoteVel;
    Quaternion remoteRot;

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // The owner writes eleven values, and the reader must take them in the same order and with
        // the same types. Any added field has to be added to both branches.
        if (stream.isWriting)
        {
            stream.SendNext(IsBeingDriven);
            stream.SendNext(transform.position);
            stream.SendNext(r.velocity);
            stream.SendNext(transform.rotation);
            stream.SendNext(IsShooting);
            stream.SendNext(CurrentWeaponIndex);
            stream.SendNext(lastHitPoint);
            stream.SendNext(controller.MainRotorController.RotarSpeed);
            stream.SendNext(controller.SubRotorController.RotarSpeed);
            stream.SendNext(teamName);
            stream.SendNext(controller.EngineForce);
        }
        else
        {
            // Position, velocity and rotation go into the remote fields for Remote to ease toward.
            // The other values are applied at once.
            IsBeingDriven = (bool)stream.ReceiveNext();
            remotePos = (Vector3)stream.ReceiveNext();
            remoteVel = (Vector3)stream.ReceiveNext();
            remoteRot = (Quaternion)stream.ReceiveNext();
            IsShooting = (bool)stream.ReceiveNext();
            int receivedWeapon = (int)stream.ReceiveNext();
            // An out-of-range index is ignored, because Remote indexes Weapons with CurrentWeaponIndex
            // every frame.
            if (receivedWeapon >= 0 && receivedWeapon < Weapons.Count)
                CurrentWeaponIndex = receivedWeapon;
            lastHitPoint = (Vector3)stream.ReceiveNext();
            controller.MainRotorController.RotarSpeed = (float) stream.ReceiveNext();
            controller.SubRotorController.RotarSpeed = (float) stream.ReceiveNext();
            teamName = (string) stream.ReceiveNext();
            controller.EngineForce = (float)stream.ReceiveNext();
        }
    }

    public void OnCollisionEnter(Collision c)
    {
        if (IsBeingDriven)
        {
            // Collision effects run only for a driven helicopter on the client that controls it.
            if (singleplayer || photonView.isMine)
            {
                // Random.Range with ints excludes the upper bound, so any clip in HitClips can
                // play.
                Audio.instance.PlaySound(HitClips[Random.Range(0, HitClips.Length)], 1f, c.contacts[0].point);

                if (SinglePlayerGameManager.Instance)
                {
                    // In single-player, a hit AI is removed from the spawner's live list, given
                    // 10000 damage, and its KillReward is added to upgradePoints.
                    if (c.gameObject.GetComponentInParent<AI>())
                    {
                        AiSpawner.Instance.aiAlive.Remove(c.transform.root.gameObject);
                        c.gameObject.GetComponentInParent<AI>().ApplyDamage(10000);
                        SinglePlayerGameManager.Instance.upgradePoints += c.gameObject.GetComponentInParent<AI>().KillReward;
                    }
                    else if (c.collider.gameObject.GetComponent<KillPlayerIfTouch>() != null)
                    {
                        // A KillPlayerIfTouch collider damages this helicopter's own PlayerDamage,
                        // or SinglePlayerDamage if there is none.
                        if (GetComponent<PlayerDamage>())
                        {
                            GetComponent<PlayerDamage>().TotalDamage(10000);
                        }
                        else if (GetComponent<SinglePlayerDamage>())
                        {
                            GetComponent<SinglePlayerDamage>().DoDamage(10000);
                        }
                    }
                }

                else if (c.gameObject.GetComponent<PlayerNetworkController>())
                {
                    // Only players whose owner's TeamName custom property differs from the local
                    // player's take damage.
                    if ((string)PhotonNetwork.player.customProperties["TeamName"] !=
                        (string)c.gameObject.GetComponent<PlayerNetworkController>().photonView.owner.customProperties[
                            "TeamName"])
                    {
                        // Damage scales with impact speed: 25 × speed, so 10 units per second
                        // deals 250.
                        c.gameObject.GetComponentInParent<PlayerDamage>()
                            .TotalDamage(25 * r.velocity.magnitude, PhotonNetwork.player);
                    }
                }
            }
        }  
    }
}
