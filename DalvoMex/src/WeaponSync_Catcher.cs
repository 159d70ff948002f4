/*
 * Attached to a weapon object, this finds its WeaponScript and the PlayerNetworkController on the
 * root. Start hides the weapon unless the weapon manager currently selects it. Fire forwards the
 * shot data for the gun type to that controller for network sync.
 */
using UnityEngine;

public class WeaponSync_Catcher : MonoBehaviour {

	public Transform playerRoot;
	public WeaponScript weapScript;
	public PlayerNetworkController pnc;
	// Use this for initialization
	void Start () {
		weapScript = gameObject.GetComponent<WeaponScript>();
		playerRoot = transform.root;
	    if (playerRoot.GetComponent<PlayerNetworkController>())
	    {
	        pnc = playerRoot.GetComponent<PlayerNetworkController>();
	    }
		try{
			// Both branches hide the weapon when it is not allWeapons[index]. Any exception, such
			// as a missing weaponManager, is ignored and leaves it active.
			if(SinglePlayerGameManager.Instance != null && weapScript.weaponName != "Pistol" && weapScript != weapScript.weaponManager.allWeapons[weapScript.weaponManager.index]){
				gameObject.SetActive(false);
			}
			else
			if(weapScript != weapScript.weaponManager.allWeapons[weapScript.weaponManager.index]){
				gameObject.SetActive(false);
			}
		}
		catch{}
	}

	public void Fire(){
        // No sync happens when the game mode contains "Sp". A HANDGUN sends errorAngle through
        // syncMachineGun.
        if (!ConnectMenu.instance.gameMode.Contains("Sp"))
        {
            if (weapScript.GunType == WeaponScript.gunType.HANDGUN) {
                pnc.syncMachineGun(weapScript.errorAngle);
	        }

            if (weapScript.GunType == WeaponScript.gunType.SHOTGUN)
            {
                pnc.syncShotGun(weapScript.ShotGun.fractions);
            }
            if (weapScript.GunType == WeaponScript.gunType.GRENADE_LAUNCHER)
            {
                pnc.syncGrenadeLauncher(weapScript.grenadeLauncher.initialSpeed);
            }
            if (weapScript.GunType == WeaponScript.gunType.KNIFE)
            {
                pnc.syncKnife();
            }

        }
	}
}
