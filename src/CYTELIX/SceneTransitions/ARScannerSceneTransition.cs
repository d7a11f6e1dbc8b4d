/*
 * Adds no members of its own, so it behaves exactly like the base video scene transition it
 * inherits from.
 */
using UnityEngine;

namespace CYTELIX.SceneTransitions {
    public class ARScannerSceneTransition : BaseVideoSceneTransition {
    }
}
