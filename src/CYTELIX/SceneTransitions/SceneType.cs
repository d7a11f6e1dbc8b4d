namespace CYTELIX.SceneTransitions {
	/// <summary>
	/// Each value's name is also the name of its scene, so the manager loads it when a payload has
	/// no CustomSceneName and matches it against the active scene's name.
	/// </summary>
	public enum SceneType {
		Menu2D,
		ARScanner,
		GameScene2D,
		GameSceneVR
	}
}
