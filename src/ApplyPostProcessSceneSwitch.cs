/*
 * After a scene finishes loading, puts the transition category's post-processing profile on every
 * PostProcessingBehaviour under this object; any other event type, or a missing category or
 * profile, changes nothing.
 */
using UnityEngine;
using CYTELIX.SceneTransitions;
using UnityEngine.PostProcessing;

public class ApplyPostProcessSceneSwitch : MonoBehaviour, ITransitionEventListener
{
    public void NotifySceneChangeEvent(SceneChangeEventType type, BaseTransitionPayload transitionPayload)
    {
        if (type == SceneChangeEventType.AfterSceneLoad)
        {            
            if(transitionPayload.Category == null) return;
            if (transitionPayload.Category.PostProcessingProfile == null) return;
            
            // Passing true includes inactive children, so disabled effects get the profile as
            // well.
            var postProcessBehaviours = GetComponentsInChildren<PostProcessingBehaviour>(true);
            foreach (var pb in postProcessBehaviours)
            {
                pb.profile = transitionPayload.Category.PostProcessingProfile;
            }
        }
    }
}
