/*
 * Runs one scene switch at a time. SwitchScenes ignores calls while IsBusy, chooses the scene
 * name, and starts a coroutine that fades the handler's transition in, loads the scene
 * asynchronously and fades the transition out. Along the way, listeners receive BeforeFadeOut,
 * BeforeSceneLoad, AfterSceneLoad, AfterSaveDataRestored, BeforeFadeIn and AfterFadeIn in that
 * order. The first manager persists across loads and is exposed as the static Instance.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CYTELIX.SceneTransitions {
	[RequireComponent( typeof( SceneTransitionHandler ) )]
	public class SceneTransitionManager : MonoBehaviour {
		public static bool IsBusy{ get; private set; }

		public static SceneTransitionManager Instance { get; private set; }

		private SceneTransitionHandler transitionHandler;
		private SceneType currentSceneType;


		//-------------------------------------------------------------------

		private void Awake() {
			// a little check to prevent this object to be started multiple times.
			if ( FindObjectsOfType<SceneTransitionManager>().Length > 1 ) {
				// The first copy finds only itself and persists, so any later copy removes itself
				// before it can replace Instance.
				Destroy( gameObject );
				return;
			}

			DontDestroyOnLoad( gameObject );
			Instance = this;

			transitionHandler = GetComponent<SceneTransitionHandler>();
			currentSceneType = GetActiveSceneType( currentSceneType );
		}

		//-------------------------------------------------------------------

		public void SwitchScenes( BaseTransitionPayload transitionPayload ) {
			// Calls that arrive during a switch are dropped, not queued.
			if ( IsBusy ) {
				return;
			}

			// A non-empty custom name wins; otherwise the SceneType member's own name is used as
			// the scene name.
			string sceneName = ( !string.IsNullOrEmpty( transitionPayload.CustomSceneName ) ) ? transitionPayload.CustomSceneName : transitionPayload.TargetSceneType.ToString();

			StartCoroutine( LoadScene( sceneName, transitionPayload ) );
		}

		//-------------------------------------------------------------------

		private IEnumerator LoadScene( string sceneName, BaseTransitionPayload transitionPayload ) {
			IsBusy = true;

			// Re-read so that the linkage lookup uses the scene that is active now, falling back
			// to the last known type.
			currentSceneType = GetActiveSceneType( currentSceneType );
			SceneTransitionEventDispatcher.DispatchSceneChangeEvent( SceneChangeEventType.BeforeFadeOut, transitionPayload );

			var iterIn = transitionHandler.FadeIn( currentSceneType, transitionPayload );
			while ( iterIn.MoveNext() ) {
				yield return iterIn.Current;
			}

			Resources.UnloadUnusedAssets();
			yield return null;
			System.GC.Collect();
			yield return null;

			SceneTransitionEventDispatcher.DispatchSceneChangeEvent( SceneChangeEventType.BeforeSceneLoad, transitionPayload );

			AsyncOperation async = SceneManager.LoadSceneAsync( sceneName );
			while ( !async.isDone ) {
				yield return null;
			}

			// WP 8.1 workaround to prevent crashing the WP' application.
			Resources.UnloadUnusedAssets();
			yield return null;
			System.GC.Collect();
			yield return null;

			// If the loaded scene's name matches no SceneType, as can happen with a
			// CustomSceneName, the payload's target type becomes the current type.
			currentSceneType = GetActiveSceneType( transitionPayload.TargetSceneType );

			SceneTransitionEventDispatcher.DispatchSceneChangeEvent( SceneChangeEventType.AfterSceneLoad, transitionPayload );
			yield return null;

			// First dispatch the request to restore the new scene.
			SceneTransitionEventDispatcher.DispatchSceneChangeEvent( SceneChangeEventType.AfterSaveDataRestored, transitionPayload );
			yield return null;

			SceneTransitionEventDispatcher.DispatchSceneChangeEvent( SceneChangeEventType.BeforeFadeIn, transitionPayload );
			yield return null;

			var iterOut = transitionHandler.FadeOut();
			while ( iterOut.MoveNext() ) {
				yield return iterOut.Current;
			}

			// IsBusy is cleared before AfterFadeIn is dispatched, so a listener can start the next
			// switch from that event.
			IsBusy = false;
			SceneTransitionEventDispatcher.DispatchSceneChangeEvent( SceneChangeEventType.AfterFadeIn, transitionPayload );
		}

		/// <summary>
		/// Returns the first SceneType whose lowercased name equals the lowercased active scene
		/// name, otherwise the given fallback.
		/// </summary>
		private SceneType GetActiveSceneType( SceneType current ) {
			var activeScene = SceneManager.GetActiveScene().name.ToLower();

			// Compare the enumerated values to the scene name, ignoring case.
			SceneType[] sceneValues = (SceneType[])System.Enum.GetValues( typeof( SceneType ) );
			foreach ( var value in sceneValues ) {
				if ( value.ToString().ToLower() == activeScene ) {
					return value;
				}
			}

			// Return the current as a fall back...
			return current;
		}
	}
}
