/*
 * Serializable inspector settings for one vehicle weapon: fire points, projectile, fire rate,
 * shots allowed before cooldown, and effects; the two hidden fields hold runtime counters rather
 * than configured values.
 */
using UnityEngine;
using Photon;

[System.Serializable]
public class VehicleWeaponSet
{
    public string Name;
    public Transform[] ShootPos;
    public GameObject Projectile;
    public float FireRate;
    public bool ShowReloadPopup = true;
    [HideInInspector]
    public int CurAmmoSpent = 0;
    public int AmmoToSpendTilCooldown;            // How many bullets to fire before cooling
    public float Cooldown;                        // Length of cooldown
    [HideInInspector]
    public float CurCooldown;
    public bool InstantiateOverNetwork;
    public AudioClip clip;
    public GameObject[] MuzzleFlashes;
    public Sprite image;
}
