/*
 * Publishes the most recently awakened instance statically, together with references to three
 * interface panels.
 */
using UnityEngine;


public class UIHandler : MonoBehaviour
{
    public static UIHandler instance;
    public GameObject LoginInterface;
    public GameObject UserInfoAndRegionSelect;
    public GameObject FirstMenu;
    void Awake()
    {
        instance = this;
    }
}
