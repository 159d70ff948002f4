/*
 * Holds a level number that Awake forces to 0 whenever the loaded scene's name contains "Sp".
 */
using UnityEngine;

public class LevelRequirement : MonoBehaviour {

    public int Level = 0;

    void Awake()
    {
        if(Application.loadedLevelName.Contains("Sp"))
        {
            Level = 0;
        }
    }

}
