/*
 * Invokes the OnPress listeners as soon as a pointer goes down on this object, rather than on
 * release as Button.onClick does.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;


public class PressHandler : MonoBehaviour, IPointerDownHandler
{
    [System.Serializable]
    public class ButtonPressEvent : UnityEvent {}

    public ButtonPressEvent OnPress = new ButtonPressEvent();

    public void OnPointerDown(PointerEventData eventData)
    {
        OnPress.Invoke();
    }
}
