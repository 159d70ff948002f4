/*
 * Tags a GameObject with a team number for other code to read.
 */
using UnityEngine;

using UnityEngine.EventSystems;
using UnityEngine.UI;
using ExitGames.Client.Photon;
using UnityEngine.SceneManagement;

public class TeamPicker : MonoBehaviour
{
    public int TeamID;
}
