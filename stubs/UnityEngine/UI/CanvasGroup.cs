// Stand-in for Unity's UI (UnityEngine): CanvasGroup, alpha, interaction and raycast blocking for a UI subtree.
namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;

        /// <summary>False makes the Selectables below it non-interactable.</summary>
        public bool interactable = true;

        /// <summary>False hides the Graphics below it from EventSystem raycasts.</summary>
        public bool blocksRaycasts = true;
    }
}
