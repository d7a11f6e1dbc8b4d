/*
 * Data carried through one scene switch: the target scene type or a custom scene name, the
 * collectible category and item, and the collection layout. The AR variant adds a front-facing
 * camera flag.
 */
namespace CYTELIX.SceneTransitions {
    public class BaseTransitionPayload {
        public SceneType TargetSceneType;
        public string CustomSceneName;
        public CollectibleCategory Category;
        public CollectibleItem Item;
        public ECollectionLayout CollectionLayout;
    }

    public class ARTransitionPayload : BaseTransitionPayload {
        public bool UseFrontFacingCam;
    }
}
