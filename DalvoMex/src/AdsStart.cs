/*
 * Starts Unity Ads with the Inspector-set game ID on scene start, then logs the initialized flag.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class AdsStart : MonoBehaviour {
    public string androidGameID = "YOUR_GAME_ID";

    void Start()
    {
        Advertisement.Initialize(androidGameID);
        print("Initialized " + Advertisement.isInitialized);
    }
}
