/*
 * UI nameplate for one remote player, holding its rank image and name text and the actor transform
 * that NameplatesHandler assigns to controller.
 */
using UnityEngine;
using UnityEngine.UI;

public class NameplateBehaviour : MonoBehaviour {
    private Image rankSprite;
    private Text playername;
    [HideInInspector]
    public Transform controller;

	// Use this for initialization
	void Start () {
        // The rank image must sit on the first child and the Text on this object itself.
        this.rankSprite = transform.GetChild(0).GetComponent<Image>();
        this.playername = GetComponent<Text>();
    }
	
	// Update is called once per frame
	void Update () {

        if (controller != null)
        {
            if (controller == null || Camera.main == null)
            {
                return;
            }

            try
            {
            }catch
            {

            }
        }

	}
}
