/*
 * Drives a single-player enemy on a NavMeshAgent. It removes itself when a Photon room exists.
 * Otherwise Update dispatches on state: Idle wanders between random NavMesh points and watches for
 * the player or the player's vehicle, while Attack chases the target and starts DoAttack once
 * within stopping distance. Melee attacks run three coroutines that share isAttacking and
 * secondsToDoAttack, and gun attacks fire a burst through a child WeaponSync and then wait out a
 * reload. ApplyDamage lowers health, updates the shared kill count and killstreak banner, and on
 * death replaces the enemy with a ragdoll.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Runtime;
using DalvoMex.Utilities.Unity.Singleton;
using DalvoMex.Utilities.Unity.DontDestroyOnLoad;
using Random = UnityEngine.Random;


public class AI : MonoBehaviour {

	public bool isBoss;
	public float soundVolume;

	public bool usesGuns;

	public bool run;

	/// <summary>
	/// Set by GetClip("Attack") from the randomly chosen attack clip; it is both the delay before a
	/// melee hit lands and the span that Escape watches.
	/// </summary>
	private float secondsToDoAttack;

	public GameObject ragdoll;

	public int health;
	public int damage;
	private Animation animation;

	public Clip[] clips;
	public int AggroRadius;

	public int distanceToNextPatrolPoint;

	public AudioClip[] aggroSounds;
	private AudioClip aggroSound;
	public AudioClip[] attackSounds;
	private AudioClip attackSound;
	private UnityEngine.AI.NavMeshAgent navMeshAgent;
	public States state;
	private bool isAttacking;
	public GameObject objectToAttack;

	public List<GameObject> floaters = new List<GameObject>();

	private bool aggroSoundPlayed;
	/// <summary>
	/// Set by React so the hit reaction plays at most once per enemy.
	/// </summary>
	private bool reactedOnce;

	public int bulletsPerSpree = 3;

	public float distanceToWalk = 10f;

	public AudioClip hitReactSound;

	private States prevStat;

	public bool patrol = true;
	public int HeadshotReward = 130;

	public int KillReward = 100;

	public WalkClip[] walkClips;
	public AttackClip[] attackClips;

	WalkClip walkClip;
	AttackClip attackClip;

	/// <summary>
	/// Stays 0 until GetClip("Walk") first runs and copies the chosen walk clip's speed;
	/// OnUpdateAttack calls CrossFade("Walk") before assigning it, so it is filled by then.
	/// </summary>
	float defaultSpeed;

	public float runSpeed = 5f;

	GameObject player;
	SinglePlayerDamage spd;

	/// <summary>
	/// The stopping distance the agent starts with, kept so that targeting the player on foot can
	/// undo a vehicle's stopping distance.
	/// </summary>
	float originalStopDist;

	/// <summary>
	/// Sounds are picked once for the enemy's lifetime; aggroSounds and attackSounds each need at
	/// least one entry, because Random.Range(0, 0) returns 0 and indexing an empty array throws.
	/// </summary>
	void Awake(){
		if(PhotonNetwork.room != null){
			enabled = false;
			Destroy(this);
			return;
		}

		navMeshAgent = GetComponentInChildren<UnityEngine.AI.NavMeshAgent>();
		animation = GetComponentInChildren<Animation>();
		aggroSound = aggroSounds[Random.Range(0, aggroSounds.Length)];
		attackSound = attackSounds[Random.Range(0, attackSounds.Length)];
		originalStopDist = navMeshAgent.stoppingDistance;
	}
	
	/// <summary>
	/// Under the "SpTime" and "SpWave" modes patrol turns off, and any non-patrol enemy gets
	/// AggroRadius 99999, so it targets the player from anywhere in the level. Without a
	/// ConnectMenu, patrol is forced on and AggroRadius keeps its inspector value.
	/// </summary>
	void Start(){
		if(ConnectMenu.instance){
			if(ConnectMenu.instance.gameMode == "SpTime" || ConnectMenu.instance.gameMode == "SpWave"){
				patrol = false;
			}

			if(!patrol){
				AggroRadius = 99999;
			}
		}else{
			patrol = true;
		}
	}

	/// <summary>
	/// When RoomMultiplayerMenu exists, a frame without a cached player with a CharacterController
	/// is spent finding the object tagged Player and caching its root and SinglePlayerDamage,
	/// because OnUpdateIdle dereferences player. States other than Idle and Attack, such as nul
	/// from React, do nothing here.
	/// </summary>
	void Update()
	{
		if(health <= 0){
			return;
		}

		if(RoomMultiplayerMenu.instance){
			if(!player || !player.GetComponent<CharacterController>()){
				GameObject go = GameObject.FindGameObjectWithTag("Player");
				if(go){
					player = go.transform.root.gameObject;
					spd = player.GetComponent<SinglePlayerDamage>();
				}

				return;
			}
		}

		if(navMeshAgent.pathPending || !navMeshAgent.isOnNavMesh){
			return;
		}

		switch (state)
		{
		case States.Idle:
			OnUpdateIdle();
			break;
		case States.Attack:
			OnUpdateAttack();
			break;
		}
	}

	void OnUpdateIdle()
	{
		// The zero check keeps LookRotation off a zero vector. Clearing x and z keeps the turn
		// about the vertical axis. The Slerp factor angularSpeed * deltaTime, for example 120 *
		// 0.016 ≈ 1.9, is clamped to 1, so the turn often completes in one frame.
		if(navMeshAgent.steeringTarget - transform.position != Vector3.zero){
			var lookRotation = Quaternion.LookRotation(navMeshAgent.steeringTarget - transform.position);
			lookRotation.x = 0;
			lookRotation.z = 0;
			transform.rotation = Quaternion.Slerp(transform.rotation,
			                                      lookRotation, navMeshAgent.angularSpeed * Time.deltaTime);
		}
		// While distance remains, the enemy only animates. On arrival it picks a new point
		// distanceToNextPatrolPoint away, so idling becomes a random walk.
		if (navMeshAgent.remainingDistance > navMeshAgent.stoppingDistance)
		{
			if(run){
				CrossFade("Run");
				navMeshAgent.speed = runSpeed;
			}else{
				CrossFade("Walk");
			}
		}
		else
		{
			Vector3 point;
			RandomPointOnNavMesh(transform.position, distanceToNextPatrolPoint, out point);
			navMeshAgent.SetDestination(point);
		}
		
		// For a player on foot, the enemy needs both distance and line of sight: the first
		// collider on the linecast must be tagged Player. For a vehicle, only distance counts, and
		// the stopping distance switches to the vehicle's navMeshStoppingDist, except for the
		// enemy types "Humans" and "ImZombie".
		if(RoomMultiplayerMenu.instance){
			if(AmmoDisplay.instance.mode == AmmoDisplayMode.Player){
				if(Vector3.Distance(player.transform.position, transform.position) <= AggroRadius){
					RaycastHit hit;
					Physics.Linecast(transform.position, player.transform.position, out hit);
					if(hit.collider && hit.collider.gameObject.CompareTag("Player")){
						state = States.Attack;
						objectToAttack = player;
						OnStartAttack();
						// Undoes any vehicle stopping distance left over from an earlier chase.
						navMeshAgent.stoppingDistance = originalStopDist;
					}
				}
			}else{
				if(!Singleton<SinglePlayerGameManager>.Instance.gameOver){
					if(Vector3.Distance(player.GetComponentInChildren<VehicleDetector>().CurrentVehicle.root.transform.position, transform.position) <= AggroRadius){
						state = States.Attack;
						objectToAttack = player.GetComponentInChildren<VehicleDetector>().CurrentVehicle.gameObject;
						OnStartAttack();
						if(ConnectMenu.instance.enemyType != "Humans" && ConnectMenu.instance.enemyType != "ImZombie"){
							if(player.GetComponentInChildren<VehicleDetector>().CurrentVehicle.GetComponent<VehicleBehaviour>()){
								navMeshAgent.stoppingDistance = player.GetComponentInChildren<VehicleDetector>().CurrentVehicle.GetComponent<VehicleBehaviour>().navMeshStoppingDist;
							}else if(player.GetComponentInChildren<VehicleDetector>().CurrentVehicle.GetComponent<HelicopterBehaviour>()){
								navMeshAgent.stoppingDistance = player.GetComponentInChildren<VehicleDetector>().CurrentVehicle.GetComponent<HelicopterBehaviour>().navMeshStoppingDist;
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// In patrol mode the aggro sound plays here unless an AudioSource holding the same clip lies
	/// within 10 units, so a group does not stack the same cry. Non-patrol enemies defer the sound
	/// to OnUpdateAttack.
	/// </summary>
	public void OnStartAttack(){
		navMeshAgent.SetDestination(objectToAttack.transform.position);
		if(patrol){
			bool soundNearby = false;
			foreach(AudioSource src in FindObjectsOfType<AudioSource>()){
				if(src.clip == aggroSound){
					if((src.gameObject.transform.position - transform.position).magnitude < 10){
						soundNearby = true;
					}
				}
			}
			if(!soundNearby){
				Audio.instance.PlaySound(aggroSound, soundVolume, transform.position);
			}
		}
	}

	void OnUpdateAttack()
	{
		var lookRotation = Quaternion.LookRotation(navMeshAgent.steeringTarget - transform.position);
		lookRotation.x = 0;
		lookRotation.z = 0;
		transform.rotation = Quaternion.Slerp(transform.rotation,
		                                      lookRotation, navMeshAgent.angularSpeed * Time.deltaTime);

		// The target is dropped, and the enemy returns to Idle, when the target is destroyed or
		// when AmmoDisplay's mode no longer matches it, for example after the player leaves a
		// vehicle.
		if(!objectToAttack){
			state = States.Idle;
			return;
		}


		if(AmmoDisplay.instance.mode == AmmoDisplayMode.Vehicle && AmmoDisplay.instance.CurrentVehicle != objectToAttack){
			objectToAttack = null;
			state = States.Idle;
			return;
		}

		if((AmmoDisplay.instance.mode == AmmoDisplayMode.Player) && objectToAttack.CompareTag("Player") == false){
			objectToAttack = null;
			state = States.Idle;
			return;
		}

		if(objectToAttack.transform.position != navMeshAgent.transform.position){
			if(!patrol){
				// In non-patrol modes the aggro sound waits until the path is 10 units or less. It
				// plays at most once, since aggroSoundPlayed is never reset.
				if(navMeshAgent.remainingDistance <= 10 && !aggroSoundPlayed){
					aggroSoundPlayed = true;
					bool soundNearby = false;
					foreach(AudioSource src in FindObjectsOfType<AudioSource>()){
						if(src.clip == aggroSound){
							if((src.gameObject.transform.position - transform.position).magnitude < 10){
								soundNearby = true;
							}
						}
					}
					if(!soundNearby){
						Audio.instance.PlaySound(aggroSound, soundVolume, transform.position);
					}
				}
			}
			navMeshAgent.SetDestination(objectToAttack.transform.position);
			navMeshAgent.Resume();
		}

		// DoAttack may be started every frame in range, but it returns at once while isAttacking
		// is set. Gun users attack only if a ray from the fire point, stoppingDistance + 1 long (6
		// units for a stopping distance of 5), hits something whose root is tagged Player, or if
		// the target is the current vehicle.
		if (!navMeshAgent.pathPending){
			if(navMeshAgent.remainingDistance > navMeshAgent.stoppingDistance){
				navMeshAgent.Resume();
				// With distanceToWalk 10 and run set, a remaining distance of 14 gives Run at
				// runSpeed, and a distance of 8 gives Walk at defaultSpeed.
				if(navMeshAgent.remainingDistance > distanceToWalk && run){
					CrossFade("Run");
					navMeshAgent.speed = runSpeed;
				}else{
					CrossFade("Walk");
					navMeshAgent.speed = defaultSpeed;
				}

			}else{
				if(!usesGuns){
					navMeshAgent.Stop();
					StartCoroutine(DoAttack());
				}else{
					WeaponSync sync = gameObject.transform.GetComponentInChildren<WeaponSync>();
					
					RaycastHit hit;
					Physics.Raycast(sync.firePoint.transform.position, sync.firePoint.transform.forward, out hit, navMeshAgent.stoppingDistance + 1);
					if(hit.transform){
						if(hit.transform.root.gameObject.CompareTag("Player") || AmmoDisplay.instance.CurrentVehicle == objectToAttack){
							navMeshAgent.Stop();
							StartCoroutine(DoAttack());
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// isAttacking limits the enemy to one attack at a time. For guns, Fire clears it after the
	/// reload. For melee, the hit after secondsToDoAttack lands only if the state is still Attack,
	/// the path is still shorter than the stopping distance, Escape has not cleared the flag, and
	/// the straight-line distance is under stoppingDistance. The target must carry
	/// SinglePlayerDamage. After a landed hit, ToggleAttack releases the flag.
	/// </summary>
	IEnumerator DoAttack(){
		if(!objectToAttack){
			yield break;
		}

		if(isAttacking) yield break;
		isAttacking = true;

		if(usesGuns){
			CrossFade("Attack");
			StartCoroutine(Fire());
		}else{
			// CrossFade must come first, because GetClip("Attack") picks the attack clip and sets
			// secondsToDoAttack, which ToggleAttack, Escape and the wait below read.
			CrossFade("Attack");
			

			
			StartCoroutine(ToggleAttack());
			StartCoroutine(Escape());
			
			yield return new WaitForSeconds(secondsToDoAttack);
			
			if(!navMeshAgent.isOnNavMesh) yield break;
			
			if(state != States.Attack || navMeshAgent.remainingDistance >= navMeshAgent.stoppingDistance || !isAttacking){
				isAttacking = false;
				yield break;
			}
			
			Audio.instance.PlaySound(attackSound, soundVolume, transform.position);
			if(objectToAttack && Vector3.Distance(transform.position, objectToAttack.transform.position) < navMeshAgent.stoppingDistance){
				objectToAttack.GetComponent<SinglePlayerDamage>().DoDamage(damage);
			}
		}
	}
	
	/// <summary>
	/// Shots are 0.1 s apart, then the reload plays for its length divided by its speed, plus 2 s.
	/// For example, 3 shots and a 1.5 s reload at speed 1 give about 3.8 s between sprees.
	/// </summary>
	IEnumerator Fire(){
		WeaponSync sync = gameObject.transform.GetComponentInChildren<WeaponSync>();
		for(int i = 0; i < bulletsPerSpree; i++){
			sync.Fire();
			yield return new WaitForSeconds(0.1f);
		}
		CrossFade("Reload");
		yield return new WaitForSeconds(GetClip("Reload").animationClip.length / GetClip("Reload").speed);
		yield return new WaitForSeconds(2f);
		isAttacking = false;
		
	}
	
	/// <summary>
	/// Checks 30 times over secondsToDoAttack (every 0.02 s for 0.6 s) and cancels the pending
	/// melee hit by clearing isAttacking when the target leaves range or the state changes. A
	/// secondsToDoAttack of 0 skips the loop.
	/// </summary>
	IEnumerator Escape(){
		float secs = secondsToDoAttack;
		for(float i = 0; i < secs; i += secs / 30){
			yield return new WaitForSeconds(secs / 30);
			
			if(!navMeshAgent.isOnNavMesh) continue;
			
			if(state != States.Attack || navMeshAgent.remainingDistance >= navMeshAgent.stoppingDistance){
				isAttacking = false;
			}
		}
	}

	/// <summary>
	/// Releases the flag after the clip's raw length plus 0.1 s; the playback speed set by
	/// CrossFade is not applied here.
	/// </summary>
	IEnumerator ToggleAttack(){
		yield return new WaitForSeconds(attackClip.animationClip.length + 0.1f);
		isAttacking = false;
	}
	
	/// <summary>
	/// Takes a point on a sphere of the given radius around center, which can lie above or below
	/// the ground, and snaps it to the NavMesh within 1 unit in any area.
	/// </summary>
	public static void RandomPointOnNavMesh(Vector3 center, float range, out Vector3 result)
	{
		Vector3 randomPoint = center + Random.onUnitSphere.normalized * range;
		UnityEngine.AI.NavMeshHit hit;
		UnityEngine.AI.NavMesh.SamplePosition (randomPoint, out hit, 1f, UnityEngine.AI.NavMesh.AllAreas);
		result = hit.position;
	}

	/// <summary>
	/// "Attack" draws a fresh random clip on every call and overwrites attackClip and
	/// secondsToDoAttack. "Walk" is chosen once and cached together with defaultSpeed. Any other id
	/// is matched by name in clips, and an unknown id throws IndexOutOfRangeException.
	/// </summary>
	Clip GetClip(string id){
		if(id == "Attack"){
			attackClip = attackClips[Random.Range(0, attackClips.Length)];
			secondsToDoAttack = attackClip.secondsToDoAttack;
			return attackClip;
		}else if(id == "Walk"){
			if(walkClip == null){
				walkClip = walkClips[Random.Range(0, walkClips.Length)];
				defaultSpeed = walkClip.walkSpeed;
			}
			return walkClip;
		}

		foreach(Clip clip in clips){
			if(clip.name == id){
				return clip;
			}
		}

		throw new System.IndexOutOfRangeException();
	}

	/// <summary>
	/// The Animation component needs a state named after the clip's AnimationClip; its wrap mode
	/// and speed are set before the crossfade.
	/// </summary>
	void CrossFade(string clipName){
		Clip clip = GetClip(clipName);
		animation[clip.animationClip.name].wrapMode = clip.wrapMode;
		animation[clip.animationClip.name].speed = clip.speed;
		animation.CrossFade(clip.animationClip.name);
	}

	/// <summary>
	/// Once health is at or below 0 further hits are ignored, so a kill is counted once. A kill
	/// more than 50 seconds after timeLastKill restarts the streak at 1 with KillSpreeClips[0].
	/// Otherwise streaks 2 to 7 play KillSpreeClips[streak - 1] and show its name. Kills at 0, 20
	/// and 30 s give streaks 1, 2 and 3, and a kill at 90 s resets to 1.
	/// </summary>
	public void ApplyDamage(int dmg){
		if(health <= 0){
			return;
		}

		if(spd){
			spd.fadeValue = 1f;
		}

		health -= dmg;

		if(health <= 0){			
			Singleton<AiSpawner>.Instance.kills += 1;
			StartCoroutine(FuckingDieMotherfucker());
			double now = DateTime.Now.Subtract(DateTime.MinValue).TotalSeconds;
			if((now - Singleton<SinglePlayerGameManager>.Instance.timeLastKill) > 50){
				Singleton<SinglePlayerGameManager>.Instance.killstreak = 1;
				Singleton<SinglePlayerGameManager>.Instance.killingSpreeText.gameObject.SetActive(false);
				Audio.instance.PlaySound(GameResources.instance.KillSpreeClips[0], 1f, Vector3.zero);
				Singleton<SinglePlayerGameManager>.Instance.killingSpreeText.text = GameResources.instance.KillSpreeClips[0].name;
				Singleton<SinglePlayerGameManager>.Instance.killingSpreeText.gameObject.SetActive(true);
			}else{
				Singleton<SinglePlayerGameManager>.Instance.killstreak = Singleton<SinglePlayerGameManager>.Instance.killstreak + 1;
				switch(Singleton<SinglePlayerGameManager>.Instance.killstreak){
					case 2:
						Audio.instance.PlaySound(GameResources.instance.KillSpreeClips[1], 1f, Vector3.zero);
						Singleton<SinglePlayerGameManager>.Instance.killingSpreeText.text = GameResources.instance.KillSpreeClips[1].name;
						Singleton<SinglePlayerGameManager>.Instance.killingSpreeText.gameObject.SetActive(true);
						break;
				    case 3:
						Audio.instance.PlaySound(GameResources.instance.KillSpreeClips[2], 1f, Vector3.zero);
						Singleton<SinglePlayerGameManager>.Instance.killingSpreeText.text = GameResources.instance.KillSpreeClips[2].name;
						Singleton<SinglePlayerGameManager>.Instance.killingSpreeText.gameObject.SetActive(true);
						break;
				    case 4:
						Audio.instance.PlaySound(GameResources.instance.KillSpreeClips[3], 1f, Vector3.zero);
						Singleton<SinglePlayerGameManager>.Instance.killingSpreeText.text = GameResources.instance.KillSpreeClips[3].name;
						Singleton<SinglePlayerGameManager>.Instance.killingSpreeText.gameObject.SetActive(true);
						break;
				    case 5:
						Audio.instance.PlaySound(GameResources.instance.KillSpreeClips[4], 1f, Vector3.zero);
						Singleton<SinglePlayerGameManager>.Instance.killingSpreeText.text = GameResources.instance.KillSpreeClips[4].name;
						Singleton<SinglePlayerGameManager>.Instance.killingSpreeText.gameObject.SetActive(true);
						break;
				    case 6:
						Audio.instance.PlaySound(GameResources.instance.KillSpreeClips[5], 1f, Vector3.zero);
						Singleton<SinglePlayerGameManager>.Instance.killingSpreeText.text = GameResources.instance.KillSpreeClips[5].name;
						Singleton<SinglePlayerGameManager>.Instance.killingSpreeText.gameObject.SetActive(true);
						break;
				    case 7:
						Audio.instance.PlaySound(GameResources.instance.KillSpreeClips[6], 1f, Vector3.zero);
						Singleton<SinglePlayerGameManager>.Instance.killingSpreeText.text = GameResources.instance.KillSpreeClips[6].name;
						Singleton<SinglePlayerGameManager>.Instance.killingSpreeText.gameObject.SetActive(true);
						break;
				}
			}

			// Streak 8 leaves the last banner showing, and any streak above 8 hides it.
			if(Singleton<SinglePlayerGameManager>.Instance.killstreak > 8){
				Singleton<SinglePlayerGameManager>.Instance.killingSpreeText.gameObject.SetActive(false);
			}

			Singleton<SinglePlayerGameManager>.Instance.timeLastKill = DateTime.Now.Subtract(DateTime.MinValue).TotalSeconds;
		}
	}

	/// <summary>
	/// With an int health, the 0.1 test passes for health 1 or more. The nul state stops Update's
	/// dispatch until WaitForReact restores Idle after the clip's length divided by its speed.
	/// Setting AggroRadius to 99999 then lets the enemy pick up the player from any distance.
	/// </summary>
	public void React(){
		if(0.1f <= health && !reactedOnce)
		{
			
			state = States.nul;
			animation.Stop();
			navMeshAgent.Stop();
			CrossFade("React");
			
			if(player){
				transform.LookAt(player.transform);
			}
			
			Audio.instance.PlaySound(hitReactSound, soundVolume, transform.position);
			reactedOnce = true;
			StartCoroutine(WaitForReact());
		}
	}
	
	IEnumerator WaitForReact(){
		yield return new WaitForSeconds(GetClip("React").animationClip.length / GetClip("React").speed);
		state = States.Idle;
		AggroRadius = 99999;
	}

	/// <summary>
	/// The texture index is read before the wait. Destroy takes effect only after the frame, so the
	/// transform is still valid when the ragdoll spawns at the same pose with that texture index.
	/// </summary>
	IEnumerator FuckingDieMotherfucker(){
		int currentTexture = 0;
		if(GetComponent<randomTexture>()){
			currentTexture = gameObject.GetComponent<randomTexture>().activeTexture;
		}
		yield return new WaitForEndOfFrame();
		Destroy(gameObject);
		GameObject go = Instantiate(ragdoll, transform.position, transform.rotation);
		if(GetComponent<randomTexture>()){
			go.GetComponent<randomTexture>().applyNewTexture(currentTexture);
		}
	}
}
