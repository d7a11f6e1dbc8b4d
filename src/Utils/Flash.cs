using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Utils
{
    /// <summary>
    /// A full-screen white image that flashes up and fades out. The image stays disabled between
    /// flashes so it neither draws nor blocks input.
    /// </summary>
    [RequireComponent(typeof(Image))]
    public class Flash : MonoBehaviour
    {
        [SerializeField]
        private float fadeTime = 0.5f;

        private Image image;

        private void Awake()
        {
            image = GetComponent<Image>();
            image.enabled = false;
        }

        public void DoFlash()
        {
            // A flash started while one still fades restarts from full white.
            image.DOKill();
            image.color = Color.white;
            image.enabled = true;

            image.DOFade(0f, fadeTime).OnComplete(() =>
            {
                image.enabled = false;
            });
        }
    }
}
