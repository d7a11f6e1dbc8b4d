using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class InputHelper
{
    /// <summary>
    /// Only objects found at call time change; Buttons created later keep their own interactable
    /// value.
    /// </summary>
    public static void SetEventSystemState(bool state)
    {
        EventSystem[] eventSystems = GameObject.FindObjectsOfType<UnityEngine.EventSystems.EventSystem>();

        foreach (EventSystem eventSystem in eventSystems)
        {
            // The component, not its object, is switched, so the lookup above still finds it to turn
            // it back on.
            eventSystem.enabled = state;
        }

        Button[] buttons = UnityEngine.Object.FindObjectsOfType<Button>();
        foreach (Button button in buttons)
        {
            button.interactable = state;
        }
    }
}
