using UnityEngine;

/// <summary>
/// One dispatcher for the whole app. It is a plain object, so it exists before any scene object
/// and listeners can register from Awake.
/// </summary>
public class WorldEventDispatcher : BaseEventDispatcher<IWorldEventListener>
{
    private static WorldEventDispatcher instance;

    public static WorldEventDispatcher Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new WorldEventDispatcher();
            }
            return instance;
        }
    }

    /// <summary>
    /// Notifies the listeners in registration order. It walks a copy of the list, so a listener
    /// may register or remove listeners, itself included, while it is notified; one removed before
    /// its turn is skipped, one added is first notified by the next event. Destroyed listeners
    /// are skipped and dropped afterwards.
    /// </summary>
    public void DispatchEvent(WorldEventType eventType, MonoBehaviour sender, object customArg = null)
    {
        IWorldEventListener[] listeners = ListenersList.ToArray();
        foreach (IWorldEventListener listener in listeners)
        {
            if (!ListenersList.Contains(listener) || !ValidateListener(listener))
            {
                continue;
            }

            listener.NotifyWorldEvent(eventType, sender, customArg);
        }

        RemoveInvalidListeners();
    }
}
