/*
 * Opens and closes the weapon-buying panel: showing it stops the selected weapon from firing and
 * unlocks the cursor, hiding it reverses both, and Tab hides it unless the game is over.
 */
using UnityEngine;
using DalvoMex.Utilities.Unity.Singleton;

public class SingleplayerBuyGunMenu : Singleton<SingleplayerBuyGunMenu>
{
    public GameObject buyMenu;
    public AudioClip m_buySound;

    // Use this for initialization
    public void Start()
    {
        buyMenu = SinglePlayerGameManager.Instance.buyGunMenu;
    }

    public void ShowMenu()
    {
        WeaponManager weaponManager = FindObjectOfType<WeaponManager>();
        weaponManager.SelectedWeapon.canFire = false;
        buyMenu.SetActive(true);
        GameResources.instance.CursorLocked = false;
    }

    public void HideMenu()
    {
        // Any exception, such as no WeaponManager in the scene, is swallowed, so steps before the
        // failure stay done and later ones are skipped.
        try
        {
            WeaponManager weaponManager = FindObjectOfType<WeaponManager>();
            weaponManager.SelectedWeapon.canFire = true;
            buyMenu.SetActive(false);
            GameResources.instance.CursorLocked = true;
        }
        catch
        {
        }
    }

    public void Update()
    {
        // Tab hides even when the panel is already closed, which re-enables firing and locks the
        // cursor again.
        if(CFInput.GetKeyDown(KeyCode.Tab) && !SinglePlayerGameManager.Instance.gameOver)
        {
            HideMenu();
        }
    }
}
