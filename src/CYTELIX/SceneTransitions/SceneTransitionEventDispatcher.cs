using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CYTELIX.SceneTransitions {
	/// <summary>
	/// Notifies listeners found in loaded scenes first, then the registered DontDestroyOnLoad
	/// listeners.
	/// </summary>
	public static class SceneTransitionEventDispatcher {
		private static List<ITransitionEventListener> ddolListeners = new List<ITransitionEventListener>();


		public static void RegisterDontDestroyOnLoadListener( ITransitionEventListener listener ) {
			if ( !ddolListeners.Contains( listener ) ) {
				ddolListeners.Add( listener );
			}
		}

		public static void RemoveDontDestroyOnLoadListener( ITransitionEventListener listener ) {
			if ( ddolListeners.Contains( listener ) ) {
				ddolListeners.Remove( listener );
			}
		}


		// Due to the DDOL being triggered after the manager components, some listeners might not yet have been registered.
		public static void DispatchSceneChangeEvent( SceneChangeEventType type, BaseTransitionPayload transitionPayload ) {

			// This also returns inactive objects and assets. Objects without a scene name, such as
			// prefabs, are skipped.
			MonoBehaviour[] loadedMonos = Resources.FindObjectsOfTypeAll<MonoBehaviour>(); 
			foreach ( MonoBehaviour mono in loadedMonos ) {
				if ( mono == null 
					|| string.IsNullOrEmpty( mono.gameObject.scene.name )
				) {
					continue;
				}
			
				if ( mono is ITransitionEventListener ) {
					// Making sure we do not notify any DDOL object twice 
					// as they might later be changed (to inactive) and not be considered for notification
					if ( ddolListeners.Contains( mono as ITransitionEventListener ) ) {
						continue;
					} 

					// A listener that throws is logged and does not stop the others from being
					// notified.
					try{
						( mono as ITransitionEventListener ).NotifySceneChangeEvent( type, transitionPayload );
					} catch ( Exception e ) {
						Debug.LogError( e.Message + e.StackTrace );
					}
				}
			}

			// Now notify all DDOL elements as well with the assumption they might already have been notified.
			foreach ( ITransitionEventListener listener in ddolListeners ) {
				if ( listener == null ) {
					continue;
				}
				
				try{
					listener.NotifySceneChangeEvent( type, transitionPayload );
				} catch ( Exception e ) {
					Debug.LogError( e.Message + e.StackTrace );
				}
			}
		}
	}
}
