using System.Collections;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Gaze listener. This component listens to the gaze which is casted by the ARCamera.
/// </summary>
public class GazeListener : MonoBehaviour {
	/// <summary>
	/// This subclass is serializable so the events show in the Inspector.
	/// </summary>
	[System.Serializable]
	public class GazeEvent : UnityEvent { }

	public GazeEvent TakeFocusSignal;
	public GazeEvent GazeCompleteSignal;
	public GazeEvent GazeOutSignal;
	public GazeEvent GazeOutRecursiveSignal;

	[Tooltip("GazeAndHold is the VR equivalent of 'Keypress-hold', firing signals with a constant interval, allowing quick-navigating for example.")]
	[SerializeField] private bool GazeAndHold;
	[SerializeField] [Range(0, 5)] private float MaxFocusTime = 1.0f;

	[SerializeField] private bool changeCursorOnFocus = true;

    GazeListener[] childListeners;

    bool decrementFocusTimer = false;
    float focusTimer = 0;

    bool signalFired = false;
	public bool Interactable = true;

	//--------------------------------------------------------------------

	public bool IsFocusing { get; private set; }
	/// <summary>
	/// Gaze progress from 0 to 1. When MaxFocusTime is 0 it returns 0 to avoid dividing by zero.
	/// </summary>
	public float FocusPercentage {
		get {
			if ( MaxFocusTime == 0 ){
				return 0;
			}
			return focusTimer / MaxFocusTime;
		}
	}

	public bool ChangeCursorOnFocus {
		get { return changeCursorOnFocus; }
	}

	//--------------------------------------------------------------------
	void Start() {
        // This includes inactive children and this component itself. It is collected once, so
        // listeners added later are not tracked.
        childListeners = gameObject.GetComponentsInChildren<GazeListener>( true );
	}

	//--------------------------------------------------------------------

	public void TakeFocus() {

		// While the timer drains in GazeAndHold mode, a refocus takes focus but lets the timer
		// drain to zero before it fills again.
		bool keepDraining = GazeAndHold && decrementFocusTimer;

		if ( !IsFocusing && TakeFocusSignal != null ) {
			TakeFocusSignal.Invoke();
        }

		IsFocusing = true;

        decrementFocusTimer = keepDraining;
        // A new coroutine starts on every TakeFocus and replaces the previous one, so
        // GazeOutRecursiveSignal fires once, only when this listener and all its active children
        // have stopped focusing, and no sooner than 0.3 s.
        StopAllCoroutines();
        StartCoroutine( WaitForChildrenUnfocus() );
	}

	//--------------------------------------------------------------------
    IEnumerator WaitForChildrenUnfocus() {
        yield return new WaitForSeconds( 0.3f );
        while ( CheckChildListenerStatus() ){
            yield return null;
		}
		// This extra frame lets a caster move focus to another listener before IsFocusing is
		// checked again.
		yield return null;
		if ( IsFocusing ){
			yield break;
		}
        if ( GazeOutRecursiveSignal != null ) {
            GazeOutRecursiveSignal.Invoke();
        }
    }
	//--------------------------------------------------------------------

	public void LooseFocus() {
		IsFocusing = false;

		// decrement if not yet done.
		decrementFocusTimer = true;

		// Check was added after touch controller detection was added, to prevent double firings of signals.
		signalFired = false;

		if ( GazeOutSignal != null ) {
			GazeOutSignal.Invoke();
		}
	}

	//--------------------------------------------------------------------

	void Update() {

		if ( decrementFocusTimer ) {
			// The timer drains twice as fast as it fills: with MaxFocusTime 1, a full timer
			// empties in 0.5 s.
			focusTimer = Mathf.Max( 0, focusTimer - Time.deltaTime * 2f );

			if ( focusTimer == 0 ){
				decrementFocusTimer = false;
				signalFired = false;
			}

		} else if ( IsFocusing ) {
			focusTimer = Mathf.Min( MaxFocusTime, focusTimer + Time.deltaTime );

			// When focus is maxed fire the GazeCompleteSignal signal...
			if ( !signalFired && focusTimer == MaxFocusTime ) {
				if ( GazeCompleteSignal != null ){
					GazeCompleteSignal.Invoke();
				}

				signalFired = true;

				// This makes the signal repeat while focus is held: with MaxFocusTime 1 it fills
				// in 1 s and drains in 0.5 s, so the signal fires every 1.5 s.
				if ( GazeAndHold ) {
					// If we are holding the gaze mechandly, initiate decreasing...
					decrementFocusTimer = true; // reverse the handle...
				}
			}
		}
	}

    bool CheckChildListenerStatus() {
        if ( childListeners == null ){
            return false;
		}
        foreach ( GazeListener listener in childListeners ) {
            if ( null == listener || !listener.enabled || !listener.gameObject.activeInHierarchy ){
                continue;
			}
            if ( listener.IsFocusing ){
                return true;
			}
        }
        return false;
	}


}
