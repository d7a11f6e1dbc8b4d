/*
 * Picks a transition prefab by the pair of current and target scene types, instantiates it, and
 * steps through its FadeIn and FadeOut coroutines from inside the caller's coroutine. FadeIn
 * stores the live instance in a field; FadeOut runs that instance's fade, then destroys its
 * GameObject and clears the field.
 */
using System;
using System.Collections;
using UnityEngine;

namespace CYTELIX.SceneTransitions {

	[Serializable]
	public class SceneTransitionLinkage {
		public SceneType Current;
		public SceneType Target;
		public BaseSceneTransition ResourceTransitionPrefab;
	}

	public class SceneTransitionHandler : MonoBehaviour {
		[SerializeField] private SceneTransitionLinkage[] linkage;

		private BaseSceneTransition currentTransition;

		public IEnumerator FadeIn( SceneType currentSceneType, BaseTransitionPayload transitionPayload ) {
			currentTransition = GetTransitionInstance( currentSceneType, transitionPayload.TargetSceneType );

			if ( currentTransition != null ) {
				// The instance is kept alive across the scene load so the overlay stays on screen
				// while the scene changes; only FadeOut destroys it.
				DontDestroyOnLoad( currentTransition );

				var iter = currentTransition.FadeIn( transitionPayload );
				// Each yielded value is passed upward, so a WaitForSeconds or null from the
				// transition still takes effect in the outer coroutine.
				while ( iter.MoveNext() ) {
					yield return iter.Current;
				}
			}
		}


		public IEnumerator FadeOut() {
			if ( currentTransition != null ) {
				var iter = currentTransition.FadeOut();
				while( iter.MoveNext() ) {
					yield return iter.Current;
				}

				if ( currentTransition.gameObject ) {
					Destroy( currentTransition.gameObject );
				}
				currentTransition = null;
			}
		}

		private BaseSceneTransition GetTransitionInstance( SceneType currentSceneType, SceneType targetSceneType ) {
			// When several entries match, Array.Find returns the first one.
			var result = Array.Find( linkage, (item) => {
					return ( item.Current == currentSceneType && item.Target == targetSceneType );
				});

			// With no matching entry no transition is shown, and both FadeIn and FadeOut finish at
			// once.
			if ( result == null ) {
				Debug.LogWarning( "GetTransitionInstance Warning! Unable to find link! current: " + currentSceneType + ", target: " + targetSceneType );
				return null;
			}

			GameObject instance = Instantiate( result.ResourceTransitionPrefab.gameObject );
            return instance.GetComponent<BaseSceneTransition>();
		}
	}
}
