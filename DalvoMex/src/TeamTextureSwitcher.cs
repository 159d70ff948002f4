/*
 * Paints a vehicle or helicopter with its team's texture and tint each time the component is
 * enabled, then disables itself. Awake caches both components, and either may be absent. A team
 * name matching team_1 of RoomMultiplayerMenu gets the A set, and any other name gets the B set.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ExitGames.Client.Photon;
using UnityEngine.SceneManagement;
public class TeamTextureSwitcher : MonoBehaviour
{
    VehicleBehaviour vehicle; HelicopterBehaviour heli;

    public Texture2D TeamA_Texture;
    public Texture2D TeamB_Texture;

    public Color TeamA_Color = Color.white;
    public Color TeamB_Color = Color.white;

    void Awake()
    {
        vehicle = GetComponent<VehicleBehaviour>();
        heli = GetComponent<HelicopterBehaviour>();
    }
    /// <summary>
    /// RoomMultiplayerMenu.instance must be set before this runs, as both branches read team_1.
    /// </summary>
    void OnEnable()
    {
        if (vehicle != null)
        {
            if (vehicle.teamName == RoomMultiplayerMenu.instance.team_1.teamName)
            {
                vehicle.ModelRenderer.material.mainTexture = TeamA_Texture;
                vehicle.ModelRenderer.material.color = TeamA_Color;
            }
            else
            {
                vehicle.ModelRenderer.material.mainTexture = TeamB_Texture;
                vehicle.ModelRenderer.material.color = TeamB_Color;
            }
        }

        if (heli != null)
        {
            if (heli.teamName == RoomMultiplayerMenu.instance.team_1.teamName)
            {
                heli.ModelRenderer.material.mainTexture = TeamA_Texture;
                heli.ModelRenderer.material.color = TeamA_Color;
            }
            else
            {
                heli.ModelRenderer.material.mainTexture = TeamB_Texture;
                heli.ModelRenderer.material.color = TeamB_Color;
            }
        }

        // Turning itself off applies the colors once; enabling the component again repeats the
        // assignment.
        this.enabled = false;
    }
}
