/*
 * Keeps at most one selected MenuButton per kind. SetButton unselects and drops the earlier button
 * of the same kind, then selects and records the new one; the list is emptied on every scene load.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class MenuButtonHandler : MonoBehaviour {
    public static MenuButtonHandler instance;

    public List<MenuButtonProperty> ActiveButtons = new List<MenuButtonProperty>();

    void Awake()
    {
        instance = this;
    }

    void OnLevelWasLoaded(int level)
    {
        ActiveButtons.Clear();
    }

    public void SetButton(MenuButton origin)
    {
        // Entries whose button was destroyed compare equal to null and are dropped first, so the
        // lookup cannot hit a destroyed button.
        ActiveButtons.RemoveAll(b => b.button == null);
        MenuButtonProperty sameKindButton = ActiveButtons.Find(b => b.kind == origin.kind);

        if (sameKindButton != null && sameKindButton.button != null)
        {
            // If the same button is chosen again, it is unselected here and then selected again
            // below.
            sameKindButton.button.SetButtonUnSelected();
            ActiveButtons.Remove(sameKindButton);
        }
        else
        {
            Debug.Log("No existing buttons of the same kind found during lookup");
        }

        MenuButtonProperty newButton = new MenuButtonProperty();
        newButton.kind = origin.kind;
        newButton.button = origin;
        newButton.button.SetButtonSelected();
        ActiveButtons.Add(newButton);

    }

}

[Serializable]
public class MenuButtonProperty
{
    public string kind;
    public MenuButton button;
}
