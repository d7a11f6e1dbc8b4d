using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace CYTELIX.SceneTransitions {
    /// <summary>
    /// The BasicSceneTransition serves as a template to copy from when creating new scene transitions.
    /// </summary>
    public class BasicSceneTransition : BaseSceneTransition {
        /// <summary>
        /// group covers the scene, and loader shows above it while the next scene loads.
        /// </summary>
        [SerializeField]
        private CanvasGroup group;
        [SerializeField]
        private CanvasGroup loader;

        void Awake() {
            group.alpha = 0;
            loader.alpha = 0;
        }

        /// <summary>
        /// The FadeIn sequence is a simple fader transition, telling the manager when the A scene has been obscured and is ready to be closed down.
        /// This method willl be executed by the SceneTransitionManager before the scene load is invoked.
        /// </summary>
        public override IEnumerator FadeIn( BaseTransitionPayload transitionPayload ) {
            payload = transitionPayload;
            group.alpha = 0;
            var tween = group.DOFade( 1, 0.35f ).SetEase( Ease.InOutQuad );
            while ( tween.IsPlaying() ) {
                yield return null;
            }

            // Sent once the cover is fully opaque, before the loader fades in and before the
            // manager loads the scene.
            SceneTransitionEventDispatcher.DispatchSceneChangeEvent( SceneChangeEventType.OverlayOpaqueIn, transitionPayload );

            loader.alpha = 0;
            tween = loader.DOFade( 1, 0.35f ).SetEase( Ease.InOutQuad );
            while ( tween.IsPlaying() ) {
                yield return null;
            }
        }

        /// <summary>
        /// Executed when the target scene has been loaded by the SceneTransitionManager, to fade this transition away (and eventually destroy it).
        /// </summary>
        public override IEnumerator FadeOut() {
            // This reverses FadeIn: the loader fades first, then the cover.
            var tween = loader.DOFade( 0, 0.35f ).SetEase( Ease.InOutQuad );
            while ( tween.IsPlaying() ) {
                yield return null;
            }

            // Sent once the loader is gone, while the cover is still opaque.
            SceneTransitionEventDispatcher.DispatchSceneChangeEvent( SceneChangeEventType.OverlayOpaqueOut, payload );
            tween = group.DOFade( 0, 0.5f ).SetEase( Ease.InOutQuad );
            while ( tween.IsPlaying() ) {
                yield return null;
            }
        }
    }
}
