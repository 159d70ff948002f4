/*
 * Each frame, casts a ray from the main camera and, based on the tag of what it hits, shows an "E"
 * prompt for a health-and-ammo shop, a gun shop or a collectible. Pressing E opens the matching
 * menu or picks up the object. Every other case hides the prompt. Pickups update
 * SinglePlayerGameManager's collectible list and counter and show a "to go" popup one second
 * later.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DalvoMex.Utilities.Unity.Singleton;

public class SingleplayerInteractor : MonoBehaviour
{
    public float interactionDistance = 20f;

    Text interactionText;

    public void Start()
    {
        // The prompt text is borrowed from the game manager, so that manager must exist before
        // this Start runs.
        interactionText = SinglePlayerGameManager.Instance.interactionText;
    }

    public void Update()
    {
        RaycastHit hit;
        Transform mainCamera = Camera.main.transform;
        // The ray starts at the camera's centre and reaches at most interactionDistance units (20
        // by default).
        if (Physics.Raycast(mainCamera.position, mainCamera.forward, out hit, interactionDistance))
        {
            // A shop's prompt is offered only while its panel is closed; once it is open, the hit
            // falls through to the final else and the prompt is hidden. Objects with this tag must
            // carry the component, or the buyMenu read throws.
            if (hit.transform.CompareTag("BuyHealthAndAmmoObject") && !hit.transform.GetComponent<SingleplayerBuyHpAndAmmoMenu>().buyMenu.activeInHierarchy)
            {
                var buyMenu = hit.transform.GetComponent<SingleplayerBuyHpAndAmmoMenu>();
                interactionText.text = "Press E to buy HP and ammo";
                interactionText.gameObject.SetActive(true);

                if (CFInput.GetKeyDown(KeyCode.E))
                {
                    GameResources.instance.CursorLocked = false;
                    buyMenu.ShowMenu();
                }
            }
            else if (hit.transform.CompareTag("BuyGunObject") && !hit.transform.GetComponent<SingleplayerBuyGunMenu>().buyMenu.activeInHierarchy)
            {
                var buyMenu = hit.transform.GetComponent<SingleplayerBuyGunMenu>();
                interactionText.text = "Press E to buy a weapon";
                interactionText.gameObject.SetActive(true);

                if (CFInput.GetKeyDown(KeyCode.E))
                {
                    // Unlike the health shop, this path sets the multiplayer menu's pause flag,
                    // and the cursor is unlocked inside ShowMenu.
                    RoomMultiplayerMenu.instance.isPaused = true;
                    buyMenu.ShowMenu();
                }
            }
            else if (hit.transform.CompareTag("PickUpObject"))
            {
                interactionText.text = "Press E to pick up";
                interactionText.gameObject.SetActive(true);

                if (CFInput.GetKeyDown(KeyCode.E))
                {
                    var pickUpObj = hit.transform.gameObject;
                    // Unity destroys the object at the end of the frame, so the reference can
                    // still be removed from the list and counted right after.
                    Destroy(pickUpObj);
                    SinglePlayerGameManager.Instance.activeCollectibleObjects.Remove(pickUpObj);
                    SinglePlayerGameManager.Instance.collectibleObjectSspnawed++;
                    StartCoroutine(CollectedPopup());
                }
            }
            else
            {
                interactionText.gameObject.SetActive(false);
            }
        }
        else
        {
            interactionText.gameObject.SetActive(false);
        }
    }

    IEnumerator CollectedPopup()
    {
        yield return new WaitForSeconds(1f);
        // The remaining count is read after the delay. For example, with 5 to spawn and 3 counted,
        // it shows "Only 2 to go!".
        Feedback.ShowPopup("Only " + (SinglePlayerGameManager.Instance.numberOfCollectibleObjectsToSpawn - SinglePlayerGameManager.Instance.collectibleObjectSspnawed) + " to go!", 1f);
    }
}
