using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Casts from this transform's position along its forward axis; the nearest interactable listener
/// hit gets focus.
/// </summary>
public class GazeCaster : MonoBehaviour {
	[HideInInspector]
	public bool Locked;

	public bool ProximityDetected { get; private set; }
	public float ProximityDistance { get; private set; }

	public GazeListener CurrentListener { get; private set; }
	float proximityCastRadius = 0.35f;

	/// <summary>
	/// Affects every active GazeCaster. A locked caster keeps its CurrentListener and proximity
	/// values frozen, because Update returns early.
	/// </summary>
	public static void SetLockState( bool state ) {
		GazeCaster[] casters = GameObject.FindObjectsOfType<GazeCaster>();
		foreach ( GazeCaster caster in casters ) {
			caster.Locked = state;
		}
	}
	//-------------------------------------------------------

	public void Update() {

		if ( Locked ){
			return;
		}

		HandleGazeCasting();
		HandleProximityCasting();
	}
	//-------------------------------------------------------

	void HandleGazeCasting() {
		GazeListener newListener = Cast3DRaycast();
		
		// 3D colliders take priority. UI is only tested when no interactable 3D listener is hit.
		if ( newListener == null )
			newListener = Cast2DRaycast();

		if ( newListener == null && CurrentListener != null ) {
			CurrentListener.LooseFocus();
			CurrentListener = null;
		}

		// The old listener loses focus before the new one takes it, so a caster focuses at most
		// one listener.
		if ( newListener != null && CurrentListener != newListener ) {
			if ( CurrentListener != null )
				CurrentListener.LooseFocus();
			CurrentListener = newListener;
			CurrentListener.TakeFocus();
		}
	}

	private GazeListener Cast3DRaycast() {
		Ray ray = new Ray( transform.position,  transform.forward );
		RaycastHit[] rayHits = Physics.RaycastAll( ray );
		
		if ( 0 < rayHits.Length ) {
			// RaycastAll returns hits in no guaranteed order, so they are sorted to let the
			// nearest interactable listener win.
			Array.Sort( rayHits, ( tA, tB ) => tA.distance.CompareTo( tB.distance ) );

			foreach ( RaycastHit hit in rayHits ) {
				GazeListener listener = hit.transform.GetComponentInParent<GazeListener>();
				if ( listener != null && listener.Interactable ) {
					return listener;
				}
			}
		}
		return null;
	}

	private GazeListener Cast2DRaycast() {
		if ( EventSystem.current == null ){
			return null;
		}

		PointerEventData pointerData = new PointerEventData( EventSystem.current );
		// This is integer division: on a 1081-pixel-wide screen the x coordinate is 540.
		pointerData.position = new Vector2( Screen.width / 2, Screen.height / 2 );
		List<RaycastResult> results = new List<RaycastResult>();
		EventSystem.current.RaycastAll( pointerData, results );
		if ( 0 < results.Count ) {
			results.Sort( ( tA, tB ) => tA.distance.CompareTo( tB.distance ) );

			foreach ( RaycastResult result in results ) {
				// Unlike the 3D cast, only the hit object itself is checked, not its parents.
				GazeListener listener = result.gameObject.GetComponent<GazeListener>();
				if ( listener != null && listener.Interactable ){
					return listener;
				}
			}
		}
		return null;
	}

	//-------------------------------------------------------

	/// <summary>
	/// This will perform a small SphereCast, if it hits a listener it will be recorded
	/// as detected within this frame. This could allow us to scale elements (eg: images in a gallery / museum scene)
	/// without the user having to actually gaze at them. 
	/// </summary>
	void HandleProximityCasting() {
		Ray ray = new Ray( transform.position,  transform.forward );
		RaycastHit[] rayHits = Physics.SphereCastAll( ray, proximityCastRadius );

		// These are reset every frame, so they describe this frame only; -1 means nothing was
		// detected.
		ProximityDetected 	= false;
		ProximityDistance	= -1;

		Array.Sort( rayHits, ( tA, tB ) => tA.distance.CompareTo( tB.distance ) );

		foreach ( RaycastHit hit in rayHits ) {
			// Interactable is not checked here, so non-interactable listeners still count for
			// proximity.
			if ( hit.transform.GetComponentInParent<GazeListener>() ) {
				ProximityDetected 	= true;
				// We complement the distance with the size of the sphere, meaning that we don't need features to be
				// within the 'visual' frame, but are still allowed to perform the proximity action.
				ProximityDistance 	= hit.distance + proximityCastRadius; 
				break;
			}
		}

	}
}
