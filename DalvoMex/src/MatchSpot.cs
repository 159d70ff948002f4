/*
 * One row of the room list. Feed fills it from a Photon RoomInfo, pointer hover swaps the
 * background colour, and JoinMatch checks game version, loadout, password and capacity before
 * joining the room.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MatchSpot : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
    private Color originalColor;
    public Color HoverColor;
    public RoomInfo room;
    public Text MatchName;
    public Text MapName;
    public Text Players;
    public Image lockSprite;
    public GameObject PassObject;
    public Text PasswordAdvice;
    public InputField PasswordInput;

    void Awake()
    {
        // Captured once so OnPointerExit can restore the colour that HoverColor replaces.
        originalColor = GetComponent<Image>().color;
    }

    void LateUpdate()
    {
        // Keeps the row at unit scale whatever scale it picked up when parented into the list.
        transform.localScale = new Vector3(1, 1, 1);
    }

    public void Feed(RoomInfo r)
    {
        room = r;
        MatchName.text = this.room.name;
        MapName.text = (string)this.room.customProperties["MapName"];
        Players.text = this.room.playerCount + "/" + this.room.maxPlayers;
        // The lock shows when the Password property is a non-empty string. A value of any other
        // type makes the cast throw.
        lockSprite.enabled = !(string.IsNullOrEmpty((string)room.customProperties["Password"]));
    }

    public void JoinMatch()
    {
        // A room whose Version is higher than the local version opens the version popup and hides
        // the lobby instead of joining.
        if(this.room.customProperties["Version"] != null && int.Parse(this.room.customProperties["Version"].ToString()) > VersionChecker.instance.currentVersion)
        {
            VersionChecker.instance.popup.SetActive(true);
            LobbyInterface.instance.gameObject.SetActive(false);
            return;
        }

        if(ConnectMenu.instance.Loadout.Count == 0)
        {
            Feedback.ShowPopup("Select at least one weapon on your loadout before entering a match!", 6);
            return;
        }

        // A missing Password property (null) does not equal string.Empty, so such a room goes
        // through the password branch.
        if ((string)this.room.customProperties["Password"] == string.Empty)
        {
            if (this.room.maxPlayers != this.room.playerCount)
            {
                PhotonNetwork.JoinRoom(this.room.name);
            }else
            {
                Feedback.ShowPopup("This room is full please choose another!", 2);
            }
        }
        else
        {
            // On a locked room the first call only reveals the password field, and later calls
            // compare the typed text with the room's password.
            if (!PassObject.gameObject.activeInHierarchy)
            {
                PassObject.SetActive(true);
            }
            else
            {
                if(PasswordInput.text == (string)this.room.customProperties["Password"])
                {
                    if (this.room.maxPlayers != this.room.playerCount)
                    {
                        PhotonNetwork.JoinRoom(this.room.name);
                    }else
                    {
                        Feedback.ShowPopup("This room is full please choose another!", 2);
                    }
                }else
                {
                    PasswordAdvice.text = "Incorrect Password!";
                }
            }
        }
    }

	public void OnPointerEnter(PointerEventData data)
    {
        GetComponent<Image>().color = HoverColor;
    }

	public void OnPointerExit(PointerEventData data)
    {
        GetComponent<Image>().color = originalColor;
    }

}
