using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace CYTELIX.SceneTransitions {
	/// <summary>
	/// Base video scene transition is a video component that is supposed to play between scenes. It will play a video
	/// until it ends or the user taps the screen.
	/// </summary>
    public class BaseVideoSceneTransition : BaseSceneTransition {
		[SerializeField] protected CanvasGroup group;
		[SerializeField] protected MediaPlayerCtrl movieController;
		[SerializeField] protected CanvasGroup loadContainer;

		protected bool isPlayingOrBusy;

		protected AudioSource vidAudio;
		protected RawImage vidImg;

		//------------------------------------------

		protected virtual void Awake() {
			// Starts hidden. The video image stays transparent and the loader stays off until
			// FadeIn reaches them.
			group.alpha = 0;

			vidAudio = movieController.GetComponent<AudioSource>();
			vidImg = movieController.GetComponent<RawImage>();
			vidImg.color = new Color( 1, 1, 1, 0 );

			loadContainer.gameObject.SetActive( false );

			// The video ending is one way out of the playback wait loop; a tap is the other.
			movieController.OnEnd = OnVidEnd;
			movieController.gameObject.SetActive( false );
		}

		/// <summary>
		/// This method will be called at least once during a video transition.
		/// It informs the current transition instance that the video has finished and it can continue
		/// </summary>
		private void OnVidEnd() {
			isPlayingOrBusy = false;
		}

		/// <summary>
		/// The FadeIn is a simple fader transition, that will transit to a 'TransitionScene' that is to be the video playback scene. 
		/// </summary>
		/// <param name="transitionPayload"></param>
		public override IEnumerator FadeIn( BaseTransitionPayload transitionPayload ) {
			payload = transitionPayload;

			group.alpha = 0;
			// Waits for the full 0.5 s fade before the scene is replaced.
			var tween = group.DOFade( 1, 0.5f ).SetEase( Ease.InOutQuad );
			while ( tween.IsPlaying() ) {
				yield return null;
			}

			// Load new scene... And let the async load over the TransitionScene
			SceneTransitionEventDispatcher.DispatchSceneChangeEvent( SceneChangeEventType.OverlayOpaqueIn, transitionPayload );
			// This synchronous load replaces the old scene, while this object survives through the
			// handler's DontDestroyOnLoad. The manager's async load later replaces
			// TransitionScene.
			SceneManager.LoadScene( "TransitionScene" );
			Resources.UnloadUnusedAssets();
			yield return null;

			System.GC.Collect();
			yield return null;

			yield return new WaitForSeconds( 0.5f );

			// Play movie.
			movieController.gameObject.SetActive( true );

			isPlayingOrBusy = true;
			// Blocks until the player reports PLAYING; there is no time limit. A video that fails to
			// load (ERROR) counts as ended.
			while ( movieController.GetCurrentState() != MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING ) {
				if ( movieController.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.ERROR ) {
					isPlayingOrBusy = false;
					break;
				}

				yield return null;
			}

			yield return new WaitForSeconds( 0.25f );
			vidImg.DOFade( 1, 0.35f );

			yield return new WaitForSeconds( 0.5f );

			while ( isPlayingOrBusy ) {
				// Releasing the primary button, or a tap, skips the rest of the video.
				if ( Input.GetMouseButtonUp( 0 ) ) {
					isPlayingOrBusy = false;
				}

				yield return null;
			}

			vidAudio.DOFade( 0, 0.35f );
			// Only the MediaPlayerCtrl component is destroyed, not its object.
			vidImg.DOFade( 0, 0.35f ).OnComplete( () => { Destroy( movieController ); } );
			yield return new WaitForSeconds( 0.5f );

			Resources.UnloadUnusedAssets();
			yield return null;

			System.GC.Collect();

			// The loader fade is not awaited, so FadeIn returns as soon as that fade starts.
			loadContainer.alpha = 0;
			loadContainer.gameObject.SetActive( true );
			loadContainer.DOFade( 1, 0.35f );
		}

		/// <summary>
		/// Executed when the target scene has been loaded by the SceneTransitionManager, to fade this transition away (and eventually destroy it).
		/// </summary>
		public override IEnumerator FadeOut() {

			// Dispatched before the fade starts, while the overlay is still opaque.
			SceneTransitionEventDispatcher.DispatchSceneChangeEvent( SceneChangeEventType.OverlayOpaqueOut, payload );
			var tween = group.DOFade( 0, 0.5f ).SetEase( Ease.InOutQuad );
			while ( tween.IsPlaying() ) {
				yield return null;
			}
		}
	}
}
