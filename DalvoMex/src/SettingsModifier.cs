/*
 * Turns pointer events on a settings control into calls on Settings.instance, with type choosing
 * which setting the control changes. Quality and keyboard-style controls act only on click. A
 * sensitivity control saves its Slider's current value on click, enter and exit.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ExitGames.Client.Photon;
using UnityEngine.SceneManagement;
public class SettingsModifier : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler, IPointerExitHandler
{

    public SettingsModifierType type;

    /// <summary>
    /// Types not listed in the switch do nothing. SetSensitivity needs a Slider on the same
    /// GameObject.
    /// </summary>
    public void OnPointerClick(PointerEventData data)
    {
        switch (type)
        {
            case SettingsModifierType.PrevQual:
                Settings.instance.SetPreviousQualityLevel();
                break;
            case SettingsModifierType.NextQual:
                Settings.instance.SetNextQualityLevel();
                break;

            case SettingsModifierType.SetSensitivity:
                Settings.instance.UpdateSensitivity(GetComponent<Slider>().value);
                break;

            case SettingsModifierType.SetStyleWASD:
                Settings.instance.UpdateKeyboardStyle(KeyboardStyle.wasd);
                break;

            case SettingsModifierType.SetStyleZQSD:
                Settings.instance.UpdateKeyboardStyle(KeyboardStyle.zqsd);
                break;
        }
    }

    /// <summary>
    /// Saving again when the pointer leaves stores whatever value the slider holds at that moment,
    /// such as after a drag.
    /// </summary>
    public void OnPointerExit(PointerEventData data)
    {

        switch (type)
        {
            case SettingsModifierType.SetSensitivity:
                Settings.instance.UpdateSensitivity(GetComponent<Slider>().value);
                break;


        }
    }

    public void OnPointerEnter(PointerEventData data)
    {
        switch (type)
        {
            case SettingsModifierType.SetSensitivity:
                Settings.instance.UpdateSensitivity(GetComponent<Slider>().value);
                break;


        }
    }
}
