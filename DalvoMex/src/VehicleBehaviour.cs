/*
 * Runs a drivable vehicle in both Photon multiplayer and single-player. Each frame, the copy that
 * owns the Photon view (or the single-player copy) calls Local to read input, aim the turret along
 * the camera's raycast, switch weapons and spawn projectiles, while other clients call Remote to
 * ease toward the state read in OnPhotonSerializeView and replay firing. The stream is written and
 * read in one fixed order: position, velocity, rotation, turret rotation, four wheel rotations,
 * firing flag, weapon index, team name, then track values when a tank controller exists.
 * EnterVehicle and ExitVehicle move the shared camera, ammo display, crosshair and cursor state
 * between the on-foot player and the vehicle. Once a vehicle has been entered, the owner damages
 * it after more than ten seconds without a driver.
 */
using DalvoMex.Utilities.Unity.Singleton;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Photon.MonoBehaviour supplies photonView, which is used here for the ownership checks and RPC
/// calls.
/// </summary>
public class VehicleBehaviour : Photon.MonoBehaviour
{
    /// <summary>
    /// Turned on in EnterVehicle and off in both branches of ExitVehicle.
    /// </summary>
    public GameObject Ui;

    #region Components
    /// <summary>
    /// Local clears its constraints and Remote freezes position and rotation, so physics does not
    /// fight the interpolated transform. Its velocity is sent over the network and scales ram
    /// damage.
    /// </summary>
    Rigidbody r;
    /// <summary>
    /// Absent on vehicles without this controller, so each use in this class checks it for null.
    /// </summary>
    RCCCarControllerV2 controller;
    /// <summary>
    /// When present, its left and right track rotation arrays are appended to the network stream.
    /// </summary>
    RTCTankController tankController;
    /// <summary>
    /// Receives the abandonment damage and the damage applied when a driven vehicle has no
    /// PlayerInside.
    /// </summary>
    VehicleDamage vd;
    /// <summary>
    /// Fetched in Start only in single-player, and enabled only while the vehicle is driven.
    /// </summary>
    SinglePlayerDamage spd;
    /// <summary>
    /// In single-player, enabled while nobody drives and disabled while driven.
    /// </summary>
    public NavMeshObstacle nmo;
    public float navMeshStoppingDist = 5f;
    #endregion

    #region Misc
    [HideInInspector] public VehicleSpawn origin;

    /// <summary>
    /// Chooses between the Photon paths and the local-only paths in almost every method.
    /// </summary>
    public bool singleplayer;
    /// <summary>
    /// Gates Local's input and firing and the collision damage. NotifyExitVehicle and the
    /// single-player exit clear it.
    /// </summary>
    public bool IsBeingDriven;

    public Transform turret;
    public VehicleWeaponSet CurWeapon;
    /// <summary>
    /// Number key 1 selects index 0, key 2 selects index 1, and so on. Start reads element 0, so
    /// the list must not be empty.
    /// </summary>
    public List<VehicleWeaponSet> Weapons = new List<VehicleWeaponSet>();

    public GameObject PlayerInside;

    /// <summary>
    /// Sent by the owner and overwritten on every receiving copy.
    /// </summary>
    public string teamName;
    /// <summary>
    /// Start points actor at this vehicle's GameObject.
    /// </summary>
    public VehicleKind kind;

    /// <summary>
    /// Disabled when a driven vehicle is found without a driver, and re-enabled on single-player
    /// exit.
    /// </summary>
    IdleProximityScanner ips;
    /// <summary>
    /// Seconds the owner has spent without a driver after the first entry. EnterVehicle resets it,
    /// and once it passes 10 the vehicle takes damage.
    /// </summary>
    float timeWithoutPlayerInside;
    public bool PlayerEnteredAtLeastOneTime;
    #endregion
    #region Firing
    /// <summary>
    /// Set each driven frame by whether the camera raycast hit anything. ReloadTransition sets it
    /// false at the start and true at the end.
    /// </summary>
    bool CanShoot;

    /// <summary>
    /// Accumulates frame time while the trigger is held and resets after each volley. With FireRate
    /// 0.2 at 60 fps, a volley fires about every 12 frames.
    /// </summary>
    float timer;
    /// <summary>
    /// Reset in EnterVehicle. E exits only once it reaches 1 second, so the same key press cannot
    /// enter and leave.
    /// </summary>
    float EnterTimer;

    /// <summary>
    /// Point hit by the last camera raycast. Locally fired projectiles are spawned facing it.
    /// </summary>
    Vector3 lastHitPoint;
    /// <summary>
    /// Order is front-left, front-right, rear-left, rear-right. Awake fills four entries so indices
    /// 0–3 exist before Local or deserialization write them.
    /// </summary>
    List<Quaternion> WheelQuaternions = new List<Quaternion>();
    /// <summary>
    /// FixedUpdate clamps the controller's engine audio sources to this volume.
    /// </summary>
    public float MaxAudioVolume = 0.5f;

    /// <summary>
    /// Sent to remote copies, which replay muzzle flashes and local projectiles while it is true.
    /// </summary>
    bool IsShooting;
    /// <summary>
    /// Synced so that Remote can select the same CurWeapon as the driver.
    /// </summary>
    int CurrentWeaponIndex;
    #endregion

    #region For Look (TPS chased camera)
    public Renderer ModelRenderer;
    /// <summary>
    /// The camera offsets are copied to VehicleDetector on entry, and OnDrawGizmos draws the
    /// primary set.
    /// </summary>
    public float CameraForwardOffset;
    public float CameraHorizontalOffset;
    public float CameraVerticalOffset;
    public float AltCameraForwardOffset;
    public float AltCameraHorizontalOffset;
    public float AltCameraVerticalOffset;
    public Sprite CrossHair;
    #endregion
    #region Sound
    public AudioClip ReloadClip;
    #endregion
    #region Network
    /// <summary>
    /// Written by OnPhotonSerializeView. Remote lerps the transform and turret toward these values.
    /// </summary>
    public Vector3 remotePos;
    public Vector3 remoteVel;
    public Quaternion turretRot;
    public Quaternion remoteRot = Quaternion.identity;
    #endregion
    private void Awake()
    {
        // In single-player with the "ImZombie" enemy type the vehicle is destroyed at once, and
        // the return skips all component caching.
        if (singleplayer && ConnectMenu.instance.enemyType == "ImZombie") { Destroy(gameObject); return; }
        r = GetComponent<Rigidbody>();
        controller = GetComponent<RCCCarControllerV2>();
        tankController = GetComponent<RTCTankController>();
        vd = GetComponent<VehicleDamage>();
        // Four slots, one per wheel, in the order used by Local, Remote and the stream.
        for (int i = 0; i < 4; i++)
        {
            WheelQuaternions.Add(Quaternion.identity);
        }
        // Without this, remotePos would start at the world origin and Remote would pull the
        // vehicle there until the first packet arrives.
        if (!singleplayer)
            remotePos = transform.position;
    }
    private void Start()
    {
        // Throws if Weapons is empty.
        CurWeapon = Weapons[0];
        kind.actor = gameObject;
        if (singleplayer)
            spd = GetComponent<SinglePlayerDamage>();
        ips = GetComponent<IdleProximityScanner>();
    }
    private void Update()
    {
        // The damage component is enabled before the damage is applied, and the return skips all
        // driving logic for this frame.
        if (IsBeingDriven && !PlayerInside) //fix for him sometimes disappearing
        {
            IsBeingDriven = false;
            ips.enabled = false;
            vd.enabled = true;
            vd.ApplyDamage(9999999999);
            return;
        }

        if (!singleplayer)
        {
            // The owner drives only when the occupant is this client's own player. Every non-owner
            // copy always follows the network state.
            if (photonView.isMine)
            {
                if (PlayerInside && PlayerInside == RoomMultiplayerMenu.instance.Player)
                {
                    Local();
                }
                // This countdown never starts for a vehicle that was never entered.
                if (!IsBeingDriven && PlayerEnteredAtLeastOneTime)
                {
                    timeWithoutPlayerInside += Time.deltaTime;
                    if (timeWithoutPlayerInside > 10)
                    {
                        vd.ApplyDamage(9999999999);
                    }
                }
            }
            else
            {
                Remote();
            }
        }
        else
        {
            //this is singleplayer: if the player is inside and is driving, this enables the damage code.  Else, the wayfinding is set
            if ((singleplayer && PlayerInside) && IsBeingDriven)
            {
                spd.enabled = true;
                nmo.enabled = false;
            }
            else if (singleplayer && !IsBeingDriven)
            {
                nmo.enabled = true;
                spd.enabled = false;
            }
            // Runs every frame in single-player. Local returns right after releasing constraints
            // when nobody is driving.
            Local();
        }
    }
    /// <summary>
    /// Repeats Update's owner-side abandonment countdown on its own, for any caller that ticks it
    /// directly.
    /// </summary>
    public void FakeUpdate()
    {
        if (photonView.isMine && !IsBeingDriven && PlayerEnteredAtLeastOneTime)
        {
            timeWithoutPlayerInside += Time.deltaTime;
            if (timeWithoutPlayerInside > 10)
            {
                vd.ApplyDamage(9999999999);
            }
        }
    }
    private void FixedUpdate()
    {
        // Assumes every child of allAudioSources has an AudioSource. Volumes already below
        // MaxAudioVolume are left as they are.
        if(controller != null)
        {
            foreach (Transform child in controller.allAudioSources.transform)
            {
                child.GetComponent<AudioSource>().volume = Mathf.Clamp(child.GetComponent<AudioSource>().volume, 0, MaxAudioVolume);
            }
        }
    }
    /// <summary>
    /// The drawn camera point is position − forward×F − right×H + up×V. With F=8, H=0 and V=3 the
    /// sphere sits 8 units behind and 3 above, and a 15-unit line points forward from it.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.color = Color.cyan;
        Gizmos.DrawWireSphere(transform.position - (transform.forward * CameraForwardOffset) - (transform.right * CameraHorizontalOffset) + (Vector3.up * CameraVerticalOffset), 1);
        Gizmos.DrawLine(transform.position - (transform.forward * CameraForwardOffset) - (transform.right * CameraHorizontalOffset) + (Vector3.up * CameraVerticalOffset), (transform.position - (transform.forward * CameraForwardOffset) - (transform.right * CameraHorizontalOffset) + (Vector3.up * CameraVerticalOffset)) + (transform.forward * 15));
    }
    /// <summary>
    /// Owner-side frame for a driven vehicle: cursor, exit key, aiming, weapon selection, then
    /// firing with ammo and cooldown.
    /// </summary>
    public void Local()
    {
        // Runs even when nobody is driving, so any freeze applied by Remote is undone on the copy
        // that simulates locally.
        r.constraints = RigidbodyConstraints.None;

        if (!IsBeingDriven) { return; }

        EnterTimer += Time.deltaTime;

        // In multiplayer the cursor locks only when no in-game screen is open (curScreen −1). In
        // single-player the menu is inactive, so it always locks.
        if (RoomMultiplayerMenu.instance.isActiveAndEnabled && IngameInterface.instance.curScreen == -1)
        {
            GameResources.instance.CursorLocked = true;
        }
        else if (!RoomMultiplayerMenu.instance.isActiveAndEnabled)
        {
            GameResources.instance.CursorLocked = true;
        }
        if (CFInput.GetKeyDown(KeyCode.E))
        {
            // In multiplayer only the client that owns the occupant may exit, and only while no
            // in-game screen is open.
            if (singleplayer || PlayerInside.GetPhotonView().isMine)
            {
                if (EnterTimer >= 1)
                    if (singleplayer || IngameInterface.instance.curScreen == -1)
                    {
                        ExitVehicle();
                    }
            }
        }
        RaycastHit hit;
        // Cast from just above the camera along its forward axis with no range limit. A miss
        // disables shooting for this frame.
        if (Physics.Raycast(Camera.main.transform.position + Camera.main.transform.up * 0.15f, Camera.main.transform.forward * 100, out hit, Mathf.Infinity))
        {

            Quaternion lookDirection = Quaternion.LookRotation(turret.transform.position - hit.point);
            lookDirection.eulerAngles = new Vector3(0, lookDirection.eulerAngles.y, lookDirection.eulerAngles.z);

            lastHitPoint = (hit.point);
            Debug.DrawLine(Camera.main.transform.position, lastHitPoint);

            CanShoot = true;
        }
        else
        {
            CanShoot = false;
        }
        // Pitch follows the hull's x, yaw follows the camera, and roll adds camera and hull z, so
        // the turret turns with the view but tilts with the vehicle.
        turret.transform.rotation = Quaternion.Euler(new Vector3(transform.eulerAngles.x, Camera.main.transform.eulerAngles.y, Camera.main.transform.eulerAngles.z + transform.eulerAngles.z));

        // Captured each frame so that OnPhotonSerializeView can send the wheel poses.
        if (controller != null)
        {
            //Wheels (wheel transforms in RCCCARCONTROLLERV2)

            WheelQuaternions[0] = controller.FrontLeftWheelTransform.rotation;
            WheelQuaternions[1] = controller.FrontRightWheelTransform.rotation;
            WheelQuaternions[2] = controller.RearLeftWheelTransform.rotation;
            WheelQuaternions[3] = controller.RearRightWheelTransform.rotation;
        }
        for (int i = 0; i < Weapons.Count; i++)
        {
            // Choosing the slot that is already active does nothing, and null slots are skipped.
            if (Input.GetKeyDown((i + 1).ToString()) && CurrentWeaponIndex != i && Weapons[i] != null)
            {
                CurWeapon = Weapons[i];
                CurrentWeaponIndex = i;
                AmmoDisplay.instance.SetGunColor(i);
            }
        }
        // Going past either end of Weapons throws, and the empty catch leaves the weapon
        // unchanged. For example, with three weapons at index 2, scrolling up tries index 3. M and
        // N use GetKey, so holding them steps the index every frame.
        try
        {
            if (CFInput.GetAxis("Mouse ScrollWheel") > 0f || CFInput.GetKey(KeyCode.M))
            {
                int i = CurrentWeaponIndex + 1;
                if (Weapons[i] != null)
                {
                    if (Weapons[i] != null)
                    {
                        CurWeapon = Weapons[i];
                    }
                    CurrentWeaponIndex = i;
                    AmmoDisplay.instance.SetGunColor(i);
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
                    CurrentWeaponIndex = i;
                    AmmoDisplay.instance.SetGunColor(i);
                }
                else
                {
                    i = CurrentWeaponIndex;
                }
            }
        }
        catch { }
        // Counts down every driven frame and may go below zero. Firing waits until it is at or
        // below zero.
        CurWeapon.CurCooldown -= Time.deltaTime;

        if (CanShoot && CFInput.GetMouseButton(0))
        {
            // Passes when the in-game interface shows no screen, or when the multiplayer menu is
            // inactive, as in single-player.
            if ((IngameInterface.instance && IngameInterface.instance.curScreen == -1) || !RoomMultiplayerMenu.instance.isActiveAndEnabled)
            {
                if (CurWeapon.CurCooldown <= 0)
                {

                    timer += Time.deltaTime;
                    if (timer >= CurWeapon.FireRate)
                    {
                        if (!singleplayer)
                        {
                            // Projectiles spawned only on this client. IsShooting becomes true so
                            // remote copies spawn their own copies in Remote.
                            if (!CurWeapon.InstantiateOverNetwork)
                            {
                                IsShooting = true;
                                StartCoroutine(AnimateMuzzleFlash());

                                for (int i = 0; i < CurWeapon.ShootPos.Length; i++)
                                {
                                    GameObject go = Instantiate(CurWeapon.Projectile, CurWeapon.ShootPos[i].position, Quaternion.LookRotation(lastHitPoint - CurWeapon.ShootPos[i].position));

                                    // The driver's own client hears the shot at 0.5 volume, and
                                    // any other client at 0.1.
                                    if (PlayerInside == RoomMultiplayerMenu.instance.Player)
                                    {
                                        Audio.instance.PlaySound(CurWeapon.clip, 0.5f, CurWeapon.ShootPos[i].position);

                                    }
                                    else
                                    {
                                        Audio.instance.PlaySound(CurWeapon.clip, 0.1f, CurWeapon.ShootPos[i].position);

                                    }

                                    if (go.GetComponent<Bullet>() != null) { go.GetComponent<Bullet>().doDamage = true; }
                                    CurWeapon.CurAmmoSpent++;
                                }
                            }
                            else
                            {
                                // Networked projectiles already appear on every client, so
                                // IsShooting stays false and remote copies replay nothing.
                                IsShooting = false;
                                StartCoroutine(AnimateMuzzleFlash());

                                for (int i = 0; i < CurWeapon.ShootPos.Length; i++)
                                {
                                    // The prefab is spawned by name, so that name must resolve for
                                    // PhotonNetwork.Instantiate on every client.
                                    GameObject go = PhotonNetwork.Instantiate(CurWeapon.Projectile.name, CurWeapon.ShootPos[i].position, Quaternion.LookRotation(lastHitPoint - CurWeapon.ShootPos[i].position), 0);
                                    if (go.GetComponent<Bullet>() != null) { go.GetComponent<Bullet>().doDamage = true; }

                                    CurWeapon.CurAmmoSpent++;
                                }

                            }
                        }
                        else
                        {
                            // Single-player volley. Bullets are also marked firedByPlayer.
                            IsShooting = true;
                            StartCoroutine(AnimateMuzzleFlash());

                            for (int i = 0; i < CurWeapon.ShootPos.Length; i++)
                            {
                                GameObject go = Instantiate(CurWeapon.Projectile, CurWeapon.ShootPos[i].position, Quaternion.LookRotation(lastHitPoint - CurWeapon.ShootPos[i].position));
                                if (go.GetComponent<Bullet>()) { go.GetComponent<Bullet>().firedByPlayer = true; }
                                if (PlayerInside == RoomMultiplayerMenu.instance.Player)
                                {
                                    Audio.instance.PlaySound(CurWeapon.clip, 0.5f, CurWeapon.ShootPos[i].position);

                                }
                                else
                                {
                                    Audio.instance.PlaySound(CurWeapon.clip, 0.1f, CurWeapon.ShootPos[i].position);

                                }

                                if (go.GetComponent<Bullet>() != null) { go.GetComponent<Bullet>().doDamage = true; }
                                CurWeapon.CurAmmoSpent++;

                            }
                        }
                        timer = 0;
                    }

                    // Each muzzle in a volley spends one round. With AmmoToSpendTilCooldown 30 and
                    // two ShootPos, the 15th volley starts the cooldown.
                    if (CurWeapon.CurAmmoSpent >= CurWeapon.AmmoToSpendTilCooldown)
                    {
                        CurWeapon.CurCooldown = CurWeapon.Cooldown;

                        // Stops any running flash or earlier reload coroutine. The flashes are
                        // then switched off by hand, because the stopped coroutine can no longer
                        // do it.
                        StopAllCoroutines();

                        StartCoroutine(ReloadTransition(CurWeapon.Cooldown));
                        for (int i = 0; i < CurWeapon.MuzzleFlashes.Length; i++)
                        {
                            CurWeapon.MuzzleFlashes[i].SetActive(false);
                        }

                    }
                    // While firing is allowed and the cooldown is over, this return skips the
                    // reset below, so IsShooting keeps the value set by the last volley.
                    return;
                }
            }
        }
        // Reached when the trigger is released, there is no raycast hit, a screen is open, or the
        // weapon is cooling down.
        IsShooting = false;
    }
    /// <summary>
    /// Reload display and timing. It works on the weapon captured at its start, so switching
    /// weapons mid-reload still resets the weapon that ran dry.
    /// </summary>
    IEnumerator ReloadTransition(float time)
    {
        VehicleWeaponSet weapon = CurWeapon;
        CanShoot = false;

        // Only the local multiplayer driver hears the reload at full volume. Everyone else,
        // including single-player, hears it at 0.1.
        if (!singleplayer && PlayerInside == RoomMultiplayerMenu.instance.Player)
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

        // Ends 0.05 s before the cooldown. With a Cooldown of 3 it waits 2.95 s, so ammo resets
        // just before CurCooldown reaches zero.
        yield return new WaitForSeconds(time - 0.05f);

        weapon.CurAmmoSpent = 0;
        if (!singleplayer)
            IngameInterface.instance.ReloadingSprite.enabled = false;
        else
            SinglePlayerGameManager.Instance.ReloadingSprite.enabled = false;

        CanShoot = true;
    }
    /// <summary>
    /// Non-owner frame. Each call moves 10% of the remaining gap toward the received pose, so a 10
    /// m gap leaves 9 m after one frame. The speed of convergence depends on the frame rate.
    /// </summary>
    public void Remote()
    {
        if (!singleplayer)
        {
            r.constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotation;
            // Follows the driver's selection through the synced CurrentWeaponIndex.
            CurWeapon = Weapons[CurrentWeaponIndex];
            transform.position = Vector3.Lerp(transform.position, remotePos, 0.1f);
            transform.rotation = Quaternion.Lerp(transform.rotation, remoteRot, 0.1f);
            turret.rotation = Quaternion.Lerp(turret.rotation, turretRot, 0.1f);
            if (controller != null)
            {
                controller.FrontLeftWheelTransform.rotation = WheelQuaternions[0];
                controller.FrontRightWheelTransform.rotation = WheelQuaternions[1];
                controller.RearLeftWheelTransform.rotation = WheelQuaternions[2];
                controller.RearRightWheelTransform.rotation = WheelQuaternions[3];
            }

            // Replays fire at FireRate. Projectiles use the muzzle's own rotation instead of the
            // driver's hit point, and no ammo is counted here.
            if (IsShooting)
            {
                timer += Time.deltaTime;
                if (timer >= CurWeapon.FireRate)
                {


                    // Weapons that spawn over the network already appear here, so this copy only
                    // flashes for them.
                    if (!CurWeapon.InstantiateOverNetwork)
                    {
                        for (int i = 0; i < CurWeapon.ShootPos.Length; i++)
                        {
                            GameObject go = Instantiate(CurWeapon.Projectile, CurWeapon.ShootPos[i].position, CurWeapon.ShootPos[i].rotation);

                            if (PlayerInside == RoomMultiplayerMenu.instance.Player)
                            {
                                Audio.instance.PlaySound(CurWeapon.clip, 0.5f, CurWeapon.ShootPos[i].position);

                            }
                            else
                            {
                                Audio.instance.PlaySound(CurWeapon.clip, 0.1f, CurWeapon.ShootPos[i].position);

                            }
                        }

                    }
                    StartCoroutine(AnimateMuzzleFlash());
                    timer = 0;
                }
            }
        }
    }
    /// <summary>
    /// Hands the camera, ammo display, cursor and crosshair to this vehicle, and resets EnterTimer
    /// and the abandonment timer. It does not set IsBeingDriven or PlayerInside itself.
    /// </summary>
    public void EnterVehicle()
    {

        PlayerEnteredAtLeastOneTime = true;


        // The player's DynamicRendererBehaviour is switched off only in multiplayer, and
        // ExitVehicle switches it back on.
        if (RoomMultiplayerMenu.instance.isActiveAndEnabled)
            VehicleDetector.instance.GetComponentInParent<DynamicRendererBehaviour>().enabled = false;

        VehicleDetector.instance.CurrentVehicle = transform;
        VehicleDetector.instance.mode = CameraMode.VehicleChase;

        VehicleDetector.instance.VehicleForwardOffset = CameraForwardOffset;
        VehicleDetector.instance.VehicleHorizontalOffset = CameraHorizontalOffset;
        VehicleDetector.instance.VehicleVerticalOffset = CameraVerticalOffset;
        VehicleDetector.instance.AltVehicleForwardOffset = AltCameraForwardOffset;
        VehicleDetector.instance.AltVehicleHorizontalOffset = AltCameraHorizontalOffset;
        VehicleDetector.instance.AltVehicleVerticalOffset = AltCameraVerticalOffset;

        GameResources.instance.CursorLocked = true;


        AmmoDisplay.instance.CurrentVehicle = gameObject;
        AmmoDisplay.instance.mode = AmmoDisplayMode.Vehicle;

        EnterTimer = 0;
        timeWithoutPlayerInside = 0;

        if (RoomMultiplayerMenu.instance.isActiveAndEnabled)
            IngameInterface.instance.ShowCrosshair(CrossHair);
        else
            SinglePlayerGameManager.Instance.ShowCrosshair(CrossHair);
        Ui.SetActive(true);
    }
    /// <summary>
    /// Photon RPC. It does nothing on vehicles without the car controller.
    /// </summary>
    [PunRPC]
    public void NetStartEngine()
    {
        if (controller != null)
        {
            controller.StartEngine();
        }
    }
    [PunRPC]
    public void NetStopEngine()
    {
        if (controller != null)
            controller.KillEngine();
    }
    /// <summary>
    /// Depth-first walk that sets the layer on this transform and every descendant. ExitVehicle
    /// uses it to reset the vehicle to layer 0.
    /// </summary>
    void SetLayerRecursively(Transform origin, int layer)
    {
        origin.gameObject.layer = layer;
        foreach (Transform current in origin)
        {
            SetLayerRecursively(current, layer);
        }
    }
    /// <summary>
    /// RPC that silences every AudioSource under the vehicle on each client.
    /// </summary>
    [PunRPC]
    public void StopAudios()
    {
        AudioSource[] sources = GetComponentsInChildren<AudioSource>();
        foreach (AudioSource s in sources)
        {
            s.Stop();
        }
    }
    /// <summary>
    /// Multiplayer: every client stops vehicle audio and resets layers, while only the owner
    /// restores the first-person player. It places the player 5 units to the vehicle's left and 2
    /// up, and clears the driver on all clients. Single-player does the same locally and clears
    /// IsBeingDriven directly.
    /// </summary>
    public void ExitVehicle()
    {
        if (!singleplayer)
        {
            photonView.RPC("StopAudios", PhotonTargets.All);//they need to stop all sounds related to the vehicle so that the playernetworkcontroller sounds can vary from firstperson to others

            if (photonView.isMine)
            {
                VehicleDetector.instance.GetComponentInParent<DynamicRendererBehaviour>().enabled = true;
                VehicleDetector.instance.GetComponentInParent<PlayerNetworkController>().vehicleTransitionTimer = 0;
                VehicleDetector.instance.mode = CameraMode.FPS;
                VehicleDetector.instance.transform.localPosition = VehicleDetector.instance.OriginalPos;
                // The character controller is moved first, and TeleportPosition then sets the
                // final spot 2 units higher.
                VehicleDetector.instance.controller.gameObject.transform.position = transform.position - (transform.right * 5);
                VehicleDetector.instance.controller.enabled = true;
                VehicleDetector.instance.transform.rotation = VehicleDetector.instance.controller.transform.rotation;
                VehicleDetector.instance.TimeSinceExittedVehicle = 0;
                VehicleDetector.instance.GetComponent<FPSMouseLook>().enabled = true;
                VehicleDetector.instance.transform.GetComponentInParent<PlayerNetworkController>().photonView.RPC("TeleportPosition", PhotonTargets.All, transform.position + Vector3.up * 2 - (transform.right * 5));
                GameResources.instance.CursorLocked = true;


                AmmoDisplay.instance.CurrentVehicle = null;
                AmmoDisplay.instance.mode = AmmoDisplayMode.Player;
                Settings.instance.Sensitivity = Settings.instance.OriginalSensitivity;
                Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
                SetLayerRecursively(transform, 0);
                if (controller != null)
                {
                    controller.KillEngine();
                }
                IsShooting = false;
                VehicleDetector.instance.CurrentVehicle = null;
                IngameInterface.instance.HideCrosshair();

                // Buffered, so clients that join later also see this vehicle without a driver.
                photonView.RPC("NotifyExitVehicle", PhotonTargets.AllBuffered);

                AmmoDisplay.instance.SetGuns();
                AmmoDisplay.instance.weaponManager.TouchSwitchWeapon(2);
                IngameInterface.instance.ReloadingSprite.enabled = false;
                Ui.SetActive(false);
            }
            else
            {
                SetLayerRecursively(transform, 0);
            }
        }
        else
        {
            // Single-player exit. PlayerInside is left as it is, and the proximity scanner is
            // re-enabled at the end.
            VehicleDetector.instance.mode = CameraMode.FPS;
            VehicleDetector.instance.transform.localPosition = VehicleDetector.instance.OriginalPos;
            VehicleDetector.instance.controller.gameObject.transform.position = transform.position - (transform.right * 5);
            VehicleDetector.instance.controller.enabled = true;
            VehicleDetector.instance.transform.rotation = VehicleDetector.instance.controller.transform.rotation;
            VehicleDetector.instance.TimeSinceExittedVehicle = 0;
            VehicleDetector.instance.transform.root.GetComponent<FPSMouseLook>().enabled = true;
            VehicleDetector.instance.TeleportPosition(transform.position + Vector3.up * 2 - (transform.right * 5));
            GameResources.instance.CursorLocked = true;
            AmmoDisplay.instance.CurrentVehicle = null;
            AmmoDisplay.instance.mode = AmmoDisplayMode.Player;
            Settings.instance.Sensitivity = Settings.instance.OriginalSensitivity;
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
            SetLayerRecursively(transform, 0);
            if (controller != null)
            {
                controller.KillEngine();
            }
            IsShooting = false;
            IsBeingDriven = false;
            VehicleDetector.instance.CurrentVehicle = null;
            SinglePlayerGameManager.Instance.HideCrosshair();
            SinglePlayerGameManager.Instance.ReloadingSprite.enabled = false;
            Ui.SetActive(false);
            ips.enabled = true;
        }
    }
    /// <summary>
    /// Clears the occupant and the driving flag. Update then takes the undriven paths and starts
    /// the abandonment countdown.
    /// </summary>
    [PunRPC]
    public void NotifyExitVehicle()
    {
        PlayerInside = null;
        IsBeingDriven = false;
    }
    /// <summary>
    /// Shows every muzzle flash of the current weapon for 0.1 s. A weapon with no flashes ends at
    /// once.
    /// </summary>
    IEnumerator AnimateMuzzleFlash()
    {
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
    /// <summary>
    /// The writer and the reader must use the same order and types. The tank arrays must have the
    /// same lengths on both ends, or every later value would be read into the wrong field.
    /// </summary>
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            // The writer keeps remotePos at its own position, so the value is already current if
            // this copy later runs Remote.
            remotePos = transform.position;
            stream.SendNext(remotePos);
            stream.SendNext(r.velocity);
            stream.SendNext(transform.rotation);
            stream.SendNext(turret.transform.rotation);

            for (int i = 0; i < WheelQuaternions.Count; i++)
            {
                stream.SendNext(WheelQuaternions[i]);
            }

            stream.SendNext(IsShooting);
            stream.SendNext(CurrentWeaponIndex);
            stream.SendNext(teamName);

            // Wheeled vehicles stop after the team name. The receiver makes the same check, so the
            // two sides stay aligned.
            if (tankController == null) { return; }
            for (int i = 0; i < tankController.rotationValueL.Length; i++)
            {
                stream.SendNext(tankController.rotationValueL[i]);
            }
            for (int i = 0; i < tankController.rotationValueR.Length; i++)
            {
                stream.SendNext(tankController.rotationValueR[i]);
            }

        }
        else
        {
            // The casts must match the sent types: Vector3, Vector3, Quaternion, Quaternion, four
            // Quaternions, bool, int, string, then floats.
            remotePos = (Vector3)stream.ReceiveNext();
            remoteVel = (Vector3)stream.ReceiveNext();
            remoteRot = (Quaternion)stream.ReceiveNext();
            turretRot = (Quaternion)stream.ReceiveNext();

            for (int i = 0; i < WheelQuaternions.Count; i++)
            {
                WheelQuaternions[i] = ((Quaternion)stream.ReceiveNext());
            }

            IsShooting = (bool)stream.ReceiveNext();
            CurrentWeaponIndex = (int)stream.ReceiveNext();
            teamName = (string)stream.ReceiveNext();
            if (tankController == null) { return; }

            for (int i = 0; i < tankController.rotationValueL.Length; i++)
            {
                tankController.rotationValueL[i] = (float)stream.ReceiveNext();
            }
            for (int i = 0; i < tankController.rotationValueR.Length; i++)
            {
                tankController.rotationValueR[i] = (float)stream.ReceiveNext();
            }
        }
    }
    /// <summary>
    /// Ram damage, applied only while driven, and only on the owner or in single-player.
    /// </summary>
    public void OnCollisionEnter(Collision c)
    {
        if (IsBeingDriven)
        {
            if (singleplayer || photonView.isMine)
            {
                // Single-player: a struck AI is removed from the spawner's alive list, damaged,
                // and its KillReward is added to the upgrade points. Touching a KillPlayerIfTouch
                // collider damages this vehicle instead.
                if (!RoomMultiplayerMenu.instance.isActiveAndEnabled)
                {
                    if (c.gameObject.GetComponentInParent<AI>())
                    {
                        AiSpawner.Instance.aiAlive.Remove(c.transform.root.gameObject);
                        c.gameObject.GetComponentInParent<AI>().ApplyDamage(10000);
                        SinglePlayerGameManager.Instance.upgradePoints += c.gameObject.GetComponentInParent<AI>().KillReward;
                    }
                    else if (c.collider.gameObject.GetComponent<KillPlayerIfTouch>() != null)
                    {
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
                else if (c.gameObject.GetComponentInParent<PlayerNetworkController>() && (string)PhotonNetwork.player.customProperties["TeamName"] != (string)c.gameObject.GetComponentInParent<PlayerNetworkController>().photonView.owner.customProperties["TeamName"])
                {
                    c.gameObject.GetComponentInParent<PlayerDamage>().TotalDamage(25 * r.velocity.magnitude, PhotonNetwork.player);
                }
            }
        }
    }
    /// <summary>
    /// Selects a weapon by index, for example from on-screen buttons. There is no catch here, so an
    /// index outside Weapons throws.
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
}
/// <summary>
/// Serializable so it can be edited in the inspector. Start fills actor at runtime.
/// </summary>
[System.Serializable]
public class VehicleKind
{
    public string name;
    public GameObject actor;
}
