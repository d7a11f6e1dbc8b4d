namespace CYTELIX.SceneTransitions {
	/// <summary>
	/// The first six in the order the manager sends them during one switch; the transition adds the
	/// two overlay events when its cover has become opaque and before it starts to clear.
	/// </summary>
	public enum SceneChangeEventType {
		BeforeFadeOut,
		BeforeSceneLoad,
		AfterSceneLoad,
		AfterSaveDataRestored,
		BeforeFadeIn,
		AfterFadeIn,
		OverlayOpaqueIn,
		OverlayOpaqueOut
	}

	/// <summary>
	/// Any MonoBehaviour in a loaded scene that implements this is notified of every scene change
	/// event; DontDestroyOnLoad objects register with SceneTransitionEventDispatcher instead.
	/// </summary>
	public interface ITransitionEventListener {
		void NotifySceneChangeEvent( SceneChangeEventType type, BaseTransitionPayload transitionPayload );
	}
}
