/*
 * Handles the local player's interaction and camera around vehicles. In first-person mode each
 * frame it raycasts 2.5 units forward and, on E, opens a shop menu or enters the vehicle or
 * helicopter hit: in multiplayer by sending request RPCs, in single player directly through
 * SpSetVehicle. In the chase modes it hides first-person objects and places the camera behind the
 * current vehicle from accumulated mouse pitch and yaw, with right-click toggling a zoomed
 * alternate view. TeleportPosition reverses entry, and two timers throttle repeated entry
 * attempts. This class only reads mode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DalvoMex.Utilities.Unity.Singleton;

public class VehicleDetector : MonoBehaviour {

    public GameObject mobileUIl;

    /// <summary>
    /// Assigned in Awake by whichever instance wakes last.
    /// </summary>
    public static VehicleDetector instance;

    [HideInInspector]
    public Vector3 OriginalPos;

    CameraBob camBob;

    [HideInInspector]
    public CharacterController controller;

    WeaponManager wepManager;

    /// <summary>
    /// Ray length in world units for shop and vehicle interaction.
    /// </summary>
    float maxInteractDistance = 2.5f;

    float originalFoV;

   public float VerticalOffset = 7f,ChaseDistance = 7f;

    public List<GameObject> ObjectsToDisableWhenUsingVehicle;

    public CameraMode mode;

    public Transform CurrentVehicle;

    /// <summary>
    /// 0 for the normal chase view, 1 for the zoomed alternate view.
    /// </summary>
    int CurrentAim;

    /// <summary>
    /// Both grow every frame Update passes its team and game-over checks; entry is ignored within
    /// 0.25 s of TimeSinceExittedVehicle being reset, and the whole raycast is skipped for 1 s
    /// after an entry request.
    /// </summary>
    public float TimeSinceExittedVehicle;
    public float TimeSinceSetVehicleRpcSent;

    /// <summary>
    /// Camera offsets from the turret or helicopter body along its back, left and up axes; the Alt
    /// set replaces them while zoomed.
    /// </summary>
    [HideInInspector]public float VehicleForwardOffset, VehicleHorizontalOffset, VehicleVerticalOffset,AltVehicleForwardOffset,AltVehicleHorizontalOffset,AltVehicleVerticalOffset;

    /// <summary>
    /// Accumulated chase-camera pitch (x) and yaw (y) in degrees.
    /// </summary>
    float x, y;

    Vector3 LastHeliHitPoint;

    void Awake()
    {
        OriginalPos = this.transform.localPosition;
        camBob = GetComponentInChildren<CameraBob>();
        controller = GetComponentInParent<CharacterController>();
        wepManager = GetComponentInChildren<WeaponManager>();
        // Stored so zoom can ease back to the starting field of view.
        originalFoV = Camera.main.fieldOfView;

        instance = this;
    }

	// Update is called once per frame
	void Update () {
        // An active multiplayer menu object marks a multiplayer session, where Zombies-team
        // players get no vehicle interaction; otherwise the single-player game-over flag stops
        // everything.
        if (RoomMultiplayerMenu.instance.gameObject.activeInHierarchy)
        {
            if ((string)PhotonNetwork.player.customProperties["TeamName"] == "Zombies")
                return;
        }
        else
        {
            if (SinglePlayerGameManager.Instance.gameOver)
                return;
        }

        TimeSinceExittedVehicle += Time.deltaTime;
        TimeSinceSetVehicleRpcSent += Time.deltaTime;

        if (mode==CameraMode.FPS)
        {
            // While reloading, the frame ends before objects are restored or anything is raycast.
            if (wepManager != null && wepManager.SelectedWeapon != null && wepManager.SelectedWeapon.isReload)
                return;

           


            camBob.enabled = true;

            for(int i=0;i<ObjectsToDisableWhenUsingVehicle.Count; i++)
            {
                // Restores objects hidden while driving, but not while either of the first two
                // weapons is stabbing or throwing a grenade; indexing 0 and 1 needs at least two
                // weapons.
                if(!ObjectsToDisableWhenUsingVehicle[i].activeInHierarchy && !AmmoDisplay.instance.
                    weaponManager.allWeapons[0].isStabbingOrThrowingNade && !AmmoDisplay.instance.
                    weaponManager.allWeapons[1].isStabbingOrThrowingNade)
                    ObjectsToDisableWhenUsingVehicle[i].SetActive(true);
            }


            // For one second after an entry request no raycast runs, so no shop or entry action
            // can start.
            if (TimeSinceSetVehicleRpcSent < 1)
                return;
            

            RaycastHit hit;
            if(Physics.Raycast(transform.position,transform.forward, out hit,maxInteractDistance))
            {
                if (RoomMultiplayerMenu.instance.isActiveAndEnabled)
                {
                    // if multiplayer

                    VehicleBehaviour vBehaviour = hit.collider.transform.root.GetComponent<VehicleBehaviour>();
                    HelicopterBehaviour heliBehaviour = hit.collider.transform.root.GetComponent<HelicopterBehaviour>();

                    // Handeling ammo and hp buying shops

                    if(hit.transform.CompareTag("BuyHealthAndAmmoObject") && !hit.transform.GetComponent<MultiplayerBuyAmmoAndHp>().buyMenu.activeInHierarchy)
                    {

                        if(!IngameFeedback.instance.IsOpened)
                            IngameFeedback.instance.ShowFeedback("Press E to buy HP and ammo", 1f);

                        // Pressing E unlocks the cursor before opening the menu, so the menu can
                        // be clicked.
                        if(CFInput.GetKeyDown(KeyCode.E))
                        {
                            GameResources.instance.CursorLocked = false;
                            hit.transform.GetComponent<MultiplayerBuyAmmoAndHp>().ShowMenu();
                        }
                    }
                    else if (hit.transform.CompareTag("BuyGunObject") && !hit.transform.GetComponent<MultiplayerBuyGunMenu>().buyMenu.activeInHierarchy)
                    {
                        if (!IngameFeedback.instance.IsOpened)
                            IngameFeedback.instance.ShowFeedback("Press E to buy a weapon", 1f);

                        if(CFInput.GetKeyDown(KeyCode.E))
                        {
                            // The gun shop pauses the room menu instead of unlocking the cursor.
                            RoomMultiplayerMenu.instance.isPaused = true;
                            hit.transform.GetComponent<MultiplayerBuyGunMenu>().ShowMenu();
                        }
                    }

                    else if (vBehaviour != null && !vBehaviour.IsBeingDriven)
                    {
                        // With stealing disabled, a vehicle of another team is skipped silently,
                        // with no prompt.
                        if (!RoomMultiplayerMenu.instance.AllowVehicleStealing)
                        {
                            if (vBehaviour.teamName != ((string)PhotonNetwork.player.customProperties["TeamName"]))
                            {
                                return;
                            }
                        }

                        if (!IngameFeedback.instance.IsOpened)
                            IngameFeedback.instance.ShowFeedback("[E] To Enter", 1f);


                        if (CFInput.GetKeyDown(KeyCode.E))
                        {
                            if (TimeSinceExittedVehicle < 0.25f)
                                return;

                            // Entry proceeds when no active vehicle of this kind name exists or
                            // the found one is this very vehicle; a different live instance of the
                            // same kind blocks entry.
                            VehicleKind foundKind = RoomMultiplayerMenu.instance.ActiveVehicles.Find(v => v.name == vBehaviour.kind.name);

                            if (foundKind == null || foundKind.actor == vBehaviour.gameObject)
                            {
                                // Restarting the cooldown before sending keeps the following
                                // frames from resending while the request is pending.
                                TimeSinceSetVehicleRpcSent = 0f;

                                // The master client receives this player's owner id and the
                                // vehicle's view id, while SetOnVehicle reaches every client
                                // through the server with the player id.
                                transform.root.GetComponent<PlayerNetworkController>().photonView.RPC("AskingForVehicle", PhotonTargets.MasterClient, GetComponentInParent<PhotonView>().ownerId, vBehaviour.photonView.viewID);
                                transform.GetComponentInParent<PlayerNetworkController>().photonView.RPC("SetOnVehicle", PhotonTargets.AllViaServer, PhotonNetwork.player.ID, vBehaviour.photonView.viewID);
                            }
                            else
                            {
                                IngameFeedback.instance.ShowFeedback("Your other Vehicle is still active!",1f);
                            }
                        }
                    }
                    else if (heliBehaviour != null && !heliBehaviour.IsBeingDriven)
                    {
                        if (!IngameFeedback.instance.IsOpened)
                            IngameFeedback.instance.ShowFeedback("[E] To Enter", 1f);


                        if (CFInput.GetKeyDown(KeyCode.E))
                        {
                            if (TimeSinceExittedVehicle < 0.25f)
                                return;

                            VehicleKind foundKind = RoomMultiplayerMenu.instance.ActiveVehicles.Find(v => v.name == heliBehaviour.kind.name);

                            if (foundKind == null || foundKind.actor == heliBehaviour.gameObject)
                            {
                                TimeSinceSetVehicleRpcSent = 0f;

                                // Unlike the ground-vehicle branch there is no team check, and
                                // only the master-client request is sent.
                                transform.root.GetComponent<PlayerNetworkController>().photonView.RPC("AskingForVehicle", PhotonTargets.MasterClient, GetComponentInParent<PhotonView>().ownerId, heliBehaviour.photonView.viewID);
                            }
                            else
                            {
                                IngameFeedback.instance.ShowFeedback("Your other Vehicle is still active!", 1f);
                            }
                        }
                    }
                }
                else
                {
                    // single player

                    VehicleBehaviour vBehaviour = hit.collider.transform.root.GetComponent<VehicleBehaviour>();
                    HelicopterBehaviour heliBehaviour = hit.collider.transform.root.GetComponent<HelicopterBehaviour>();

                    // In single player the prompt shows on every hit frame without the IsOpened
                    // check, and entry happens locally.
                    if(vBehaviour!=null && !vBehaviour.IsBeingDriven)
                    {
                        

                        IngameFeedback.instance.ShowFeedback("[E] To Enter", 1f);
                        if(CFInput.GetKeyDown(KeyCode.E))
                        {
                            if (TimeSinceExittedVehicle < 0.25f)
                                return;

                            CurrentVehicle = vBehaviour.transform;
                            SpSetVehicle();
                        }
                    }
                    else if(heliBehaviour!=null && !heliBehaviour.IsBeingDriven)
                    {
                        

                        IngameFeedback.instance.ShowFeedback("[E] To Enter", 1f);

                        if (CFInput.GetKeyDown(KeyCode.E))
                        {
                            if (TimeSinceExittedVehicle < 0.25f)
                                return;

                            CurrentVehicle = heliBehaviour.transform;
                            SpSetVehicle();
                        }
                    }
                }
            }
        }
        else
        {
            // In a vehicle mode the bob stays off and first-person objects are hidden every frame.
            camBob.enabled = false;

            for (int i = 0; i < ObjectsToDisableWhenUsingVehicle.Count; i++)
            {
                if (ObjectsToDisableWhenUsingVehicle[i].activeInHierarchy)
                    ObjectsToDisableWhenUsingVehicle[i].SetActive(false);
            }

            if (CFInput.GetMouseButtonDown(1))
            {
                if (CurrentAim == 0)
                    CurrentAim = 1;
                else
                    CurrentAim = 0;
            }

            if(mode==CameraMode.VehicleChase)
            {
                Vector3 camPos = Vector3.zero;
                VehicleBehaviour vBehaviour = null;

                // Without a current vehicle the chase camera is not moved this frame.
                if (CurrentVehicle)
                {
                    vBehaviour = CurrentVehicle.GetComponent<VehicleBehaviour>();
                }
                else
                {
                    return;
                }

                // Example: a turret at the origin facing +z with forward offset 7, horizontal 0
                // and vertical 3 puts the camera at (0, 3, -7), behind and above it; positive
                // horizontal offsets shift it to the turret's left.
                camPos = vBehaviour.turret.transform.position -
                vBehaviour.turret.transform.forward * VehicleForwardOffset -
                vBehaviour.turret.transform.right * VehicleHorizontalOffset + Vector3.up * VehicleVerticalOffset;

                // Moving the mouse up lowers x, and a negative Euler pitch looks upward; x is held
                // between 80° up and 20° down, while yaw is unlimited.
                x -= CFInput.GetAxis("Mouse Y") * Settings.instance.OriginalSensitivity;
                y += CFInput.GetAxis("Mouse X") * Settings.instance.OriginalSensitivity;

                if (x < -80)
                    x = -80f;
                if (x > 20)
                    x = 20f;

                if (CurrentAim == 1) {
                    // The 15·deltaTime lerp closes about a quarter of the gap to 30° per frame at
                    // 60 fps.
                    Camera.main.fieldOfView = Mathf.Lerp(Camera.main.fieldOfView, 30f, 15f * Time.deltaTime);
                    camPos = vBehaviour.turret.transform.position -
                        vBehaviour.turret.transform.forward * AltVehicleForwardOffset -
                        vBehaviour.turret.transform.right * AltVehicleHorizontalOffset + Vector3.up * AltVehicleVerticalOffset;
                } else
                    Camera.main.fieldOfView = Mathf.Lerp(Camera.main.fieldOfView, originalFoV, 15f * Time.deltaTime);



                transform.position = camPos;
                // Pitch and yaw are absolute world angles and roll is kept, so the camera follows
                // the turret's position but not its rotation.
                transform.rotation = Quaternion.Euler(new Vector3(x, y, transform.eulerAngles.z));
            }

            if (mode == CameraMode.HelicopterChase)
            {
                Vector3 camPos = Vector3.zero;

                // CurrentVehicle must be set and carry a HelicopterBehaviour whenever mode is
                // HelicopterChase.
                HelicopterBehaviour heliBehaviour = CurrentVehicle.GetComponent<HelicopterBehaviour>();

                camPos = heliBehaviour.transform.position -
                heliBehaviour.transform.forward * VehicleForwardOffset -
                heliBehaviour.transform.right * VehicleHorizontalOffset + Vector3.up * VehicleVerticalOffset;

                x -= CFInput.GetAxis("Mouse Y") * Settings.instance.OriginalSensitivity;
                y += CFInput.GetAxis("Mouse X") * Settings.instance.OriginalSensitivity;

                // Here yaw is relative: it is clamped to ±50° and added to the helicopter's
                // heading, so the camera stays within 50° of where the helicopter points.
                x = Mathf.Clamp(x, -80, 80);
                y = Mathf.Clamp(y, -50, 50);

                if (CurrentAim == 1)
                {
                    Camera.main.fieldOfView = Mathf.Lerp(Camera.main.fieldOfView, 30f, 15f * Time.deltaTime);
                    camPos = heliBehaviour.transform.position -
                        heliBehaviour.transform.forward * AltVehicleForwardOffset -
                        heliBehaviour.transform.right * AltVehicleHorizontalOffset + Vector3.up * AltVehicleVerticalOffset;
                }
                else
                    Camera.main.fieldOfView = Mathf.Lerp(Camera.main.fieldOfView, originalFoV, 15f * Time.deltaTime);



                transform.position = camPos;
                transform.rotation = Quaternion.Euler(new Vector3(x, y + heliBehaviour.transform.eulerAngles.y, transform.eulerAngles.z));
            }
        }
	}

    /// <summary>
    /// Single-player entry: takes the behaviours from the root of CurrentVehicle, enters and marks
    /// the vehicle as driven by this player's root, disables mouse look and the
    /// CharacterController, hides first-person objects and weapons, then refreshes the ammo
    /// display. Only the ground vehicle gets NetStartEngine.
    /// </summary>
    void SpSetVehicle()
    {
        if (CurrentVehicle == null)
            return;

        VehicleBehaviour vBehaviour = CurrentVehicle.transform.root.GetComponent<VehicleBehaviour>();
        HelicopterBehaviour heliBehaviour = CurrentVehicle.transform.root.GetComponent<HelicopterBehaviour>();



        transform.root.GetComponentInChildren<FPSMouseLook>().enabled = false;

        if (vBehaviour != null) {
            vBehaviour.EnterVehicle ();
        }
        if (heliBehaviour != null) {
            heliBehaviour.EnterVehicle ();
        }

        
        if (vBehaviour != null)
        {
            vBehaviour.IsBeingDriven = true;
            vBehaviour.PlayerInside = transform.root.gameObject;
            vBehaviour.NetStartEngine();
        }
        if (heliBehaviour != null)
        {
            heliBehaviour.IsBeingDriven = true;
            heliBehaviour.PlayerInside = transform.root.gameObject;
        }

        transform.root.GetComponent<CharacterController>().enabled = false;




        for (int i =0; i<ObjectsToDisableWhenUsingVehicle.Count; i++)
        {
            ObjectsToDisableWhenUsingVehicle[i].SetActive(false);
        }

        if (GetComponentInChildren<WeaponManager>() != null)
            GetComponentInChildren<WeaponManager>().HideAllWeapons();


        AmmoDisplay.instance.SetGuns();
    }

    /// <summary>
    /// Exit path: drops the vehicle reference, moves the player root to newPos, then re-enables the
    /// CharacterController and hidden objects and defers the weapon refresh.
    /// </summary>
    public void TeleportPosition(Vector3 newPos)
    {
        CurrentVehicle = null;

        transform.root.gameObject.transform.position = newPos;
        transform.root.GetComponent<CharacterController>().enabled = true;

        for (int i = 0; i < ObjectsToDisableWhenUsingVehicle.Count; i++)
        {
            ObjectsToDisableWhenUsingVehicle[i].SetActive(true);
        }

        // Deferred to the end of the frame, so it runs after this frame's reactivation, then
        // selects weapon index 2.
        StartCoroutine(SetGunsAtEndOfFrame());
    }

    IEnumerator SetGunsAtEndOfFrame()
    {
        yield return new WaitForEndOfFrame();
        AmmoDisplay.instance.SetGuns();
        AmmoDisplay.instance.weaponManager.TouchSwitchWeapon(2);
    }
}
