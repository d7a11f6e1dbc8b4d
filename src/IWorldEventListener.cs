using UnityEngine;

/// <summary>
/// Things that happen in a creature's world, sent through WorldEventDispatcher.
/// </summary>
public enum WorldEventType
{
    ARActor_Shown,
    ARActor_Hidden,
    Narrator_StartTalk,
    Narrator_StopTalking,
    NavigationNode_Clicked,
    NavigationNode_Completed
}

public interface IWorldEventListener
{
    /// <summary>
    /// sender is the component that raised the event; customArg is whatever it added, often null.
    /// </summary>
    void NotifyWorldEvent(WorldEventType eventType, MonoBehaviour sender, object customArg);
}
