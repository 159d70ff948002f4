/*
 * Holds game-wide data behind a static instance: weapon, vehicle and player lists, 50 rank icons,
 * cursor lock state and experience handling. GetExp adds experience to the signed-in account. On a
 * level up it pushes the new level both to the account and to the Photon player properties. It
 * then announces kill-streak messages, timed by KillingSpreeTimer, which Update advances every
 * frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GameResources : MonoBehaviour {

	public static GameResources instance;

	public float ExpForKill;
	public float baseExp = 1.5f;

	public bool _CursorLocked;
	private float KillingSpreeTimer;
	private int killingSpreeMultiplier = 1;

	public AudioClip levelUpClip;
	public AudioClip[] KillSpreeClips;

	[HideInInspector]
	public List<PlayerNetworkController> PlayerActors = new List<PlayerNetworkController>();
	public List<Weapon> GameWeapons = new List<Weapon>();
	public List<GameObject> GameVehicles = new List<GameObject>();

	public List<GameRank> Ranks = new List<GameRank> ();

	public float OutOfPerimeterSeconds = 10;

	void Awake(){

		instance = this;
		DontDestroyOnLoad (gameObject);

		// Builds ranks 1 to 50, loading each icon from Resources at icons/<level>; a missing file
		// leaves rankIco null.
		for (int i = 1; i <= 50; i++) {
			GameRank rank = new GameRank ();
			rank.level = i;
			rank.rankIco = Resources.Load<Sprite>("icons/"+i);
			Ranks.Add (rank);
		}
	}

	/// <summary>
	/// Setting this also locks and hides the system cursor, or frees and shows it.
	/// </summary>
	public bool CursorLocked{

		get{
			return _CursorLocked;
		}
		set{
			if (value) {
				Cursor.lockState = CursorLockMode.Locked;
				Cursor.visible = false;
			} else {
				Cursor.lockState = CursorLockMode.None;
				Cursor.visible = true;
			}

			_CursorLocked = value;
		}
	}

	void Update(){
		KillingSpreeTimer+= Time.deltaTime;
	}

	public void GetExp(float exp){
		/*Get Exp logic*/
		float nextLevelExp = baseExp * (Authentication.instance.MyAccount.level) ;
		if (Authentication.instance.MyAccount.experience + exp >= nextLevelExp) {

			// At level 50 a gain that reaches the threshold is not added at all, so the account
			// stays unchanged.
			if (Authentication.instance.MyAccount.level != 50) {
				RoomMultiplayerMenu.instance.rankUpText.SetActive (true);

				Audio.instance.PlaySound (levelUpClip, 1, transform.position, true);

				Authentication.instance.MyAccount.level += 1;
				// Surplus is dropped: at 5 of 6 needed, gaining 3 resets experience to 0, not 2.
				Authentication.instance.MyAccount.experience = 0;
				Authentication.instance.PushProgress ();

				ExitGames.Client.Photon.Hashtable playerCustomProperties = new ExitGames.Client.Photon.Hashtable () {
					{ "level", Authentication.instance.MyAccount.level }
				};
				PhotonNetwork.player.SetCustomProperties (playerCustomProperties, null, false);
			}
		} else {
			Authentication.instance.MyAccount.experience += exp;
		}

		// A kill within 20 s of the previous one continues the streak; the multiplier selects the
		// message and clip index multiplier minus one, so KillSpreeClips needs 11 entries.
		if (KillingSpreeTimer <= 20) {
			if (killingSpreeMultiplier == 1) {
				Audio.instance.PlaySound(KillSpreeClips [0],1,transform.position);
				PopupInfoMessage.instance.ShowMessage ("First Blood!", Color.red);
			} else if (killingSpreeMultiplier == 2) {
				Audio.instance.PlaySound(KillSpreeClips [1],1,transform.position);
				PopupInfoMessage.instance.ShowMessage ("Double Kill!", Color.red);
			} else if (killingSpreeMultiplier == 3) {
				Audio.instance.PlaySound(KillSpreeClips [2],1,transform.position);
				PopupInfoMessage.instance.ShowMessage ("Triple Kill!", Color.red);
			} else if (killingSpreeMultiplier == 4) {
				Audio.instance.PlaySound(KillSpreeClips [3],1,transform.position);
				PopupInfoMessage.instance.ShowMessage ("Killing Spree!", Color.red);
			} else if (killingSpreeMultiplier == 5) {
				Audio.instance.PlaySound(KillSpreeClips [4],1,transform.position);
				PopupInfoMessage.instance.ShowMessage ("Mega Kill!", Color.red);
			} else if (killingSpreeMultiplier == 6) {
				Audio.instance.PlaySound(KillSpreeClips [5],1,transform.position);
				PopupInfoMessage.instance.ShowMessage ("Ultra Kill!", Color.red);
			} else if (killingSpreeMultiplier == 7) {
				Audio.instance.PlaySound(KillSpreeClips [6],1,transform.position);
				PopupInfoMessage.instance.ShowMessage ("Whicked Sick!", Color.red);
			} else if (killingSpreeMultiplier == 8) {
				Audio.instance.PlaySound(KillSpreeClips [7],1,transform.position);
				PopupInfoMessage.instance.ShowMessage ("Monster Kill!", Color.red);
			}else if (killingSpreeMultiplier == 9) {
				Audio.instance.PlaySound(KillSpreeClips [8],1,transform.position);
				PopupInfoMessage.instance.ShowMessage ("Holly Shit!", Color.red);
			}else if (killingSpreeMultiplier == 10) {
				Audio.instance.PlaySound(KillSpreeClips [9],1,transform.position);
				PopupInfoMessage.instance.ShowMessage ("RAMPAGE!", Color.red);
			}else if (killingSpreeMultiplier == 11) {
				Audio.instance.PlaySound(KillSpreeClips [10],1,transform.position);
				PopupInfoMessage.instance.ShowMessage ("Combo Whore!", Color.red);
			}

			// Past 11 the counter keeps rising, but nothing more is announced.
			killingSpreeMultiplier++;
		}else{
			// After a gap this kill counts as the first of a new streak, so the next quick kill is
			// announced as Double Kill.
			killingSpreeMultiplier = 2;

			Audio.instance.PlaySound(KillSpreeClips [0],1,transform.position);
			PopupInfoMessage.instance.ShowMessage ("First Blood!", Color.red);
		}

		// Every call restarts the 20 s window.
		KillingSpreeTimer = 0;

	}

	/// <summary>
	/// Falls back to the level-1 icon when the icon is null or no rank matches, since Find then
	/// returns null and the rankIco access throws and is caught.
	/// </summary>
	public Sprite GetRankSpriteByLevel( int level){

		try{
			Sprite icon =  Ranks.Find(x => x.level == level).rankIco;
			if(icon != null){
				return icon;
			}else{
				// is not found , return anyway
				return Ranks[0].rankIco;
			}
		}catch{
			// is not found , return anyway
			return Ranks[0].rankIco;
		}
	}

}

/// <summary>
/// Pairs a level with its icon; Serializable so Unity can serialize the Ranks list.
/// </summary>
[Serializable]
public class GameRank{
	public int level;
	public Sprite rankIco;
}
