/*
 * Clicking this element sets ConnectMenu's selected map index to this slot's MapId.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MapSlotButton : MonoBehaviour, IPointerClickHandler {

    public int MapId;

	public void OnPointerClick(PointerEventData data)
    {
        ConnectMenu.instance.selectedMap = MapId;
    }

}
