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
            eventSystem.gameObject.SetActive(state);
        }

        Button[] buttons = UnityEngine.Object.FindObjectsOfType<Button>();
        foreach (Button button in buttons)
        {
            button.interactable = state;
        }
    }
}
