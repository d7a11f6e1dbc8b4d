// Stand-in for Unity's UI (UnityEngine.UI): Selectable (interactable, target graphic, sprite swap states) and SpriteState.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour
    {
        public bool interactable = true;

        public Graphic targetGraphic;

        public SpriteState spriteState;

        /// <summary>
        /// The target graphic as an Image. When none is assigned, the Graphic on this object is
        /// taken, as the editor assigns it when the component is added beside an Image.
        /// </summary>
        public Image image
        {
            get
            {
                if (targetGraphic == null)
                {
                    targetGraphic = GetComponent<Graphic>();
                }
                return targetGraphic as Image;
            }
            set { targetGraphic = value; }
        }

        /// <summary>False when not interactable, or when an enabled CanvasGroup above forbids interaction.</summary>
        public virtual bool IsInteractable()
        {
            if (!interactable)
            {
                return false;
            }
            for (Transform t = transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.interactable)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }

    public struct SpriteState
    {
        public Sprite highlightedSprite;
        public Sprite pressedSprite;
        public Sprite disabledSprite;
    }
}
