/*
 * Drives a character's legacy Animation component from keyboard and mouse input and from the
 * stance and movement flags of the FPScontroller on its root object. Start sets every assigned
 * body and hand clip to loop, applies the speed multipliers, primes the cooldown timers and, when
 * a WeaponManager is assigned, picks an initial hand state. Each LateUpdate then runs two passes.
 * The first chooses a hand state (reload, fire or idle) and stores it in animationForHands. The
 * second derives a stance, crossfades the matching body clip and records that clip's name in
 * animationSyncHelper.
 */
using UnityEngine;
using System.Collections.Generic;
public class CharacterAnimation : MonoBehaviour
{
    /// <summary>
    /// Name of the body clip most recently crossfaded by LateUpdate.
    /// </summary>
    public string animationSyncHelper;
    /// <summary>
    /// Hand state as a string: "Reload", the fire clip's name, "Pistol_Idle", the gunIdle clip's
    /// name or "Null"; while it equals "ThrowNade" or "KnifeHit", reload, fire and idle changes are
    /// all blocked.
    /// </summary>
    public string animationForHands;
    public string activeWeapon;
    /// <summary>
    /// Movement label written by LateUpdate: "Walking", "Running", "Crouch" or "Prone".
    /// </summary>
    public string animationType;
    public WeaponManager weaponManager;
    /// <summary>
    /// ThirdPersonWeaponControl tests the selected weapon for membership in these three lists.
    /// </summary>
    public List<WeaponScript> twoHandedWeapons = new List<WeaponScript>();
    public List<WeaponScript> pistols = new List<WeaponScript>();
    public List<WeaponScript> knivesNades = new List<WeaponScript>();
    /// <summary>
    /// Minimum seconds between the start of one reload and the next, and between the start of one
    /// shot and the next; both gates must be open before reload or fire can start.
    /// </summary>
    public float reloadTime = 3.0f;
    public float fireTime = 1f;
    /// <summary>
    /// Playback speed multipliers applied once in Start to the fire and reload animation states.
    /// </summary>
    public float fireSpeed = 1;
    public float reloadSpeed = 1;
    /// <summary>
    /// Current stance; LateUpdate writes it, and it persists between frames so
    /// ThirdPersonWeaponControl can read the last value.
    /// </summary>
    private Action action;
    public enum Action
    {
        Stand,
        Crouch,
        Prone,
        Fire,
        Reload
    }
    private FPScontroller fpsController;
    // Which animations we will override (this is what we send to character.CrossFade() down below)
    [System.Serializable]
    public class animations
    {
        // Other movement stuff
        public AnimationClip reload;
        public AnimationClip fireStill;
        public AnimationClip knifeHit;
        public AnimationClip throwNade;
        public AnimationClip jumpPose;

        public AnimationClip stayIdle;
        public AnimationClip crouchIdle;

        public AnimationClip walkFront;
        public AnimationClip walkBack;
        public AnimationClip walkLeft;
        public AnimationClip walkRight;
        public AnimationClip runFront;
        public AnimationClip crouchFront;
        public AnimationClip crouchLeft;
        public AnimationClip crouchRight;
        public AnimationClip crouchBack;

        public AnimationClip gunIdle;
    }
    public animations Animations;
    /// <summary>
    /// Seconds since the last reload or fire started; LateUpdate adds Time.deltaTime to each every
    /// frame.
    /// </summary>
    private float timeSinceLastReload;
    private float timeSinceLastFire;

    void Start()
    {
        // Taken from the hierarchy's root object; its crouch, prone, grounded, Walking and Running
        // flags are read every frame.
        fpsController = transform.root.GetComponent<FPScontroller>();
        configureAnimations();
        if (weaponManager)
        {
            ThirdPersonWeaponControl();
        }
        // Timers start just past their thresholds so the first reload or shot isn't blocked: with
        // reloadTime 3.0, timeSinceLastReload starts at 3.1, which already passes the ">= 3"
        // check.
        timeSinceLastReload = reloadTime + 0.1f;
        timeSinceLastFire = fireTime + 0.1f;
        // These lookups go through the Animation component by state name, so states named
        // "Reload", "KnifeHit", "ThrowNade" and the fire clip's name must exist on it.
        GetComponent<Animation>()[Animations.fireStill.name].speed = fireSpeed;
        GetComponent<Animation>()["Reload"].speed = reloadSpeed;
        GetComponent<Animation>()["KnifeHit"].speed = weaponManager.fireKnifeSpeed;
        GetComponent<Animation>()["ThrowNade"].speed = weaponManager.throwNadeSpeed;
    }
    void Update()
    {
    }
    void LateUpdate()
    {
        timeSinceLastReload += Time.deltaTime;
        timeSinceLastFire += Time.deltaTime;
        // The timers keep advancing without a selected weapon, but the early return skips both the
        // hand pass and the body pass.
        if (!weaponManager.SelectedWeapon)
        {
            return;
        }
        // Reload starts when R is held and the selected weapon's isReload is set. Neither of the
        // first two weapons in allWeapons may be stabbing or throwing a grenade. Both cooldowns
        // must have elapsed, and the hands must not be in a knife or grenade state. Resetting the
        // timer to 0 means, with reloadTime 3, no new reload for three seconds.
        if (CFInput.GetKey(KeyCode.R) && weaponManager.SelectedWeapon.isReload && !weaponManager.allWeapons[0].isStabbingOrThrowingNade && !weaponManager.allWeapons[1].isStabbingOrThrowingNade && timeSinceLastReload >= reloadTime && animationForHands != "ThrowNade" && animationForHands != "KnifeHit" && timeSinceLastFire >= fireTime)
        {
            GetComponent<Animation>().CrossFade(Animations.reload.name, 0.2f);
            animationForHands = "Reload";
            timeSinceLastReload = 0;
        }
        else
        if (CFInput.GetKey(KeyCode.Mouse0) && PhotonNetwork.player.customProperties["TeamName"].ToString() != "Zombies" && !weaponManager.allWeapons[0].isStabbingOrThrowingNade && !weaponManager.allWeapons[1].isStabbingOrThrowingNade && weaponManager.SelectedWeapon.canFire && !weaponManager.SelectedWeapon.isReload && reloadTime <= timeSinceLastReload && animationForHands != "ThrowNade" && animationForHands != "KnifeHit" && timeSinceLastFire >= fireTime)
        {
            // Reached only when the reload branch didn't run: left mouse is held, the "TeamName"
            // player property isn't "Zombies", and the weapon can fire and isn't reloading. An
            // empty weapon plays the reload clip and resets the reload timer instead of firing.
            if (weaponManager.SelectedWeapon.noBullets)
            {
                GetComponent<Animation>().CrossFade(Animations.reload.name, 0.2f);
                animationForHands = "Reload";
                timeSinceLastReload = 0;
            }
            else
            {
                GetComponent<Animation>().CrossFade(Animations.fireStill.name, 0.2f);
                animationForHands = Animations.fireStill.name;
                timeSinceLastFire = 0;
            }
        }
        else
        if (PhotonNetwork.player.customProperties["TeamName"].ToString() != "Zombies" && !weaponManager.SelectedWeapon.isReload && !weaponManager.SelectedWeapon.fire && !weaponManager.allWeapons[0].isStabbingOrThrowingNade && !weaponManager.allWeapons[1].isStabbingOrThrowingNade && reloadTime <= timeSinceLastReload && animationForHands != "ThrowNade" && animationForHands != "KnifeHit" && timeSinceLastFire >= fireTime)
        {
            // Idle hands are set only when nothing is reloading or firing and both cooldowns have
            // elapsed; otherwise animationForHands keeps its previous value.
            animationForHands = "Pistol_Idle";
        }

        //Animation
        try
        {
            // Any exception in this block is caught and discarded, which ends this frame's body
            // pass without stopping later frames.
            if (GetComponent<Animation>() != null && Animations != null)
            {
                if (weaponManager.SelectedWeapon)
                {
                }

                //============================//   STAND     //============================//

                if (!fpsController.crouch && !fpsController.prone)
                {
                    // Exactly one stance results from the four flag combinations: neither flag
                    // gives Stand, crouch alone gives Crouch, prone alone gives Prone.
                    action = Action.Stand;
                }
                if (fpsController.crouch && !fpsController.prone)
                {
                    action = Action.Crouch;
                }
                if (!fpsController.crouch && fpsController.prone)
                {
                    action = Action.Prone;
                }
                // With both crouch and prone set, crouch wins. action stays a field, so
                // ThirdPersonWeaponControl sees the last stance.
                if (fpsController.crouch && fpsController.prone)
                {
                    action = Action.Crouch;
                }
                // Standing: while airborne, jumpPose plays; while grounded and not walking,
                // stayIdle plays; otherwise the clip depends on walking versus running and on the
                // keys held. Every crossfade blends over 0.2 seconds.
                if (action == Action.Stand)
                {

                    if (fpsController.grounded)
                    {
                        if (fpsController.Walking)
                        {
                            if (!fpsController.Running)
                            {
                                // Key priority is W, then A, then D, then R, then S; A and D count
                                // only without S, so holding A and S together plays walkBack. If
                                // no listed key is held, the previous clip keeps playing.
                                animationType = "Walking";

                                //walk
                                if (CFInput.GetKey(KeyCode.W))
                                {
                                    GetComponent<Animation>().CrossFade(Animations.walkFront.name, 0.2f);
                                    animationSyncHelper = Animations.walkFront.name;
                                }
                                else if (CFInput.GetKey(KeyCode.A) && !CFInput.GetKey(KeyCode.S))
                                {
                                    GetComponent<Animation>().CrossFade(Animations.walkLeft.name, 0.2f);
                                    animationSyncHelper = Animations.walkLeft.name;
                                }
                                else if (CFInput.GetKey(KeyCode.D) && !CFInput.GetKey(KeyCode.S))
                                {
                                    GetComponent<Animation>().CrossFade(Animations.walkRight.name, 0.2f);
                                    animationSyncHelper = Animations.walkRight.name;
                                }
                                else if (CFInput.GetKey(KeyCode.R))
                                {
                                    GetComponent<Animation>().CrossFade(Animations.reload.name, 0.2f);
                                    animationSyncHelper = Animations.reload.name;
                                }
                                else if (CFInput.GetKey(KeyCode.S))
                                {
                                    GetComponent<Animation>().CrossFade(Animations.walkBack.name, 0.2f);
                                    animationSyncHelper = Animations.walkBack.name;
                                }
                            }
                            else
                            {
                                // While running, only W chooses a clip (runFront); with any other
                                // key the last crossfaded clip continues.
                                animationType = "Running";

                                //run
                                if (CFInput.GetKey(KeyCode.W))
                                {
                                    GetComponent<Animation>().CrossFade(Animations.runFront.name, 0.2f);
                                    animationSyncHelper = Animations.runFront.name;
                                }
                            }
                        }
                        else
                        {
                            GetComponent<Animation>().CrossFade(Animations.stayIdle.name, 0.2f);
                            animationSyncHelper = Animations.stayIdle.name;
                        }
                    }
                    else
                    {
                        GetComponent<Animation>().CrossFade(Animations.jumpPose.name, 0.2f);
                        animationSyncHelper = Animations.jumpPose.name;
                    }
                }

                //============================//   CROUCH     //============================//

                if (action == Action.Crouch)
                {
                    // Crouching uses the same W, A, D, S priority as walking, without the R case;
                    // when not walking, crouchIdle plays.
                    animationType = "Crouch";

                    if (fpsController.Walking)
                    {
                        if (CFInput.GetKey(KeyCode.W))
                        {
                            GetComponent<Animation>().CrossFade(Animations.crouchFront.name, 0.2f);
                            animationSyncHelper = Animations.crouchFront.name;
                        }
                        else if (CFInput.GetKey(KeyCode.A) && !CFInput.GetKey(KeyCode.S))
                        {
                            GetComponent<Animation>().CrossFade(Animations.crouchLeft.name, 0.2f);
                            animationSyncHelper = Animations.crouchLeft.name;
                        }
                        else if (CFInput.GetKey(KeyCode.D) && !CFInput.GetKey(KeyCode.S))
                        {
                            GetComponent<Animation>().CrossFade(Animations.crouchRight.name, 0.2f);
                            animationSyncHelper = Animations.crouchRight.name;
                        }
                        else if (CFInput.GetKey(KeyCode.S))
                        {
                            GetComponent<Animation>().CrossFade(Animations.crouchBack.name, 0.2f);
                            animationSyncHelper = Animations.crouchBack.name;
                        }
                    }
                    else
                    {
                        GetComponent<Animation>().CrossFade(Animations.crouchIdle.name, 0.2f);
                        animationSyncHelper = Animations.crouchIdle.name;
                    }
                }

                //============================//   PRONE     //============================//

                if (action == Action.Prone)
                {
                    // While prone and walking, no clip is crossfaded, so the previous body clip
                    // keeps playing.
                    animationType = "Prone";

                    if (fpsController.Walking)
                    {
                        if (CFInput.GetKey(KeyCode.W))
                        {
                        }
                    }
                    else
                    {
                        GetComponent<Animation>().CrossFade(Animations.reload.name, 0.2f);
                        animationSyncHelper = Animations.reload.name;
                    }
                }
            }
        }
        catch { }
    }
    /// <summary>
    /// Sets the hand state from the current stance and the selected weapon's list. Prone gives
    /// "Null"; a two-handed weapon gives the gunIdle clip's name; pistols, knives and grenades
    /// leave animationForHands unchanged. When called from Start, action still holds the enum
    /// default, Stand.
    /// </summary>
    public void ThirdPersonWeaponControl()
    {
        if (action != Action.Prone)
        {
            if (twoHandedWeapons.Contains(weaponManager.SelectedWeapon))
            {
                animationForHands = Animations.gunIdle.name;
            }
            else
            if (pistols.Contains(weaponManager.SelectedWeapon))
            {
            }
            else
            if (knivesNades.Contains(weaponManager.SelectedWeapon))
            {
            }
        }
        else
        {
            animationForHands = "Null";
        }
    }
    /// <summary>
    /// Sets WrapMode.Loop on the state of each assigned clip, looking the state up by the clip's
    /// name; unassigned clips are skipped. The jumpPose and gunIdle states keep their existing wrap
    /// modes.
    /// </summary>
    void configureAnimations()
    {
        if (Animations.reload)
        {
            GetComponent<Animation>()[Animations.reload.name].wrapMode = WrapMode.Loop;
        }

        if (Animations.fireStill)
        {
            GetComponent<Animation>()[Animations.fireStill.name].wrapMode = WrapMode.Loop;
        }

        if (Animations.knifeHit)
        {
            GetComponent<Animation>()[Animations.knifeHit.name].wrapMode = WrapMode.Loop;
        }

        if (Animations.throwNade)
        {
            GetComponent<Animation>()[Animations.throwNade.name].wrapMode = WrapMode.Loop;
        }

        if (Animations.stayIdle)
        {
            GetComponent<Animation>()[Animations.stayIdle.name].wrapMode = WrapMode.Loop;
        }

        if (Animations.crouchIdle)
        {
            GetComponent<Animation>()[Animations.crouchIdle.name].wrapMode = WrapMode.Loop;
        }

        if (Animations.walkFront)
        {
            GetComponent<Animation>()[Animations.walkFront.name].wrapMode = WrapMode.Loop;
        }

        if (Animations.walkBack)
        {
            GetComponent<Animation>()[Animations.walkBack.name].wrapMode = WrapMode.Loop;
        }

        if (Animations.walkLeft)
        {
            GetComponent<Animation>()[Animations.walkLeft.name].wrapMode = WrapMode.Loop;
        }

        if (Animations.walkRight)
        {
            GetComponent<Animation>()[Animations.walkRight.name].wrapMode = WrapMode.Loop;
        }

        if (Animations.runFront)
        {
            GetComponent<Animation>()[Animations.runFront.name].wrapMode = WrapMode.Loop;
        }

        if (Animations.crouchFront)
        {
            GetComponent<Animation>()[Animations.crouchFront.name].wrapMode = WrapMode.Loop;
        }

        if (Animations.crouchLeft)
        {
            GetComponent<Animation>()[Animations.crouchLeft.name].wrapMode = WrapMode.Loop;
        }

        if (Animations.crouchRight)
        {
            GetComponent<Animation>()[Animations.crouchRight.name].wrapMode = WrapMode.Loop;
        }

        if (Animations.crouchBack)
        {
            GetComponent<Animation>()[Animations.crouchBack.name].wrapMode = WrapMode.Loop;
        }
    }
}
