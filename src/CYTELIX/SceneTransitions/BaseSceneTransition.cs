/*
 * Abstract pair of coroutines that a transition implements. FadeIn receives the payload and runs
 * before the target scene loads, and FadeOut runs after the load.
 */
using System.Collections;
using UnityEngine;

namespace CYTELIX.SceneTransitions {
    public abstract class BaseSceneTransition : MonoBehaviour {
        protected BaseTransitionPayload payload;
        public abstract IEnumerator FadeIn( BaseTransitionPayload transitionPayload );

        public abstract IEnumerator FadeOut();
    }
}
