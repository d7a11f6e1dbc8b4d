/*
 * Draws a close button in the top-left corner of the stereo render and fires OnButtonClose when it
 * is tapped. DrawGUI is hooked to the required TALROVANStereoRender's AfterUIOverlayDrawn. A tap
 * starts a press animation that shrinks and restores tweenScale, and the event fires only after
 * the animation.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 讀取了外部的texture圖檔用於關閉VR互動鍵...etc
/// 將圖檔拉入到closeButtonImage插槽 -> 在方法DrawGUI裡面給出關閉圖示的相對UI位置
/// </summary>
[RequireComponent(typeof(TALROVANStereoRender))]
public class TALROVANOverlayUI : MonoBehaviour
{
    [System.Serializable]
    public class ButtonEvent : UnityEvent { }
    [SerializeField] private Texture2D closeButtonImage;
    private float buttonRelativeDrawSize = 0.1f;
    /// <summary>
    /// The tap area is twice the drawn size, which gives a larger target.
    /// </summary>
    private float buttonRelativeTapAreaSize = 0.2f;

    public ButtonEvent OnButtonClose;

    private float tweenScale = 1f;
    /// <summary>
    /// Blocks new taps until the press animation and the event have finished.
    /// </summary>
    private bool tweenBusy = false;

    void Start()
    {
        GetComponent<TALROVANStereoRender>().AfterUIOverlayDrawn += DrawGUI;
    }

    void Update()
    {
        if (!tweenBusy && Input.GetMouseButtonUp(0))
        {
            float buttonAreaSize = Screen.height * buttonRelativeTapAreaSize;
            // Mouse coordinates start at the bottom left, so y from height minus size up to height
            // is the top-left square where the button is drawn.
            Rect tapArea = new Rect(0f, Screen.height - buttonAreaSize, buttonAreaSize, buttonAreaSize);

            if (tapArea.Contains(Input.mousePosition))
            {
                tweenBusy = true;
                // Shrinks to 0.75 over 0.15 s, then returns to 1 over 0.1 s. Only then does it
                // clear the busy flag and raise the event.
                DOTween.To(() => { return tweenScale; },
                           value => tweenScale = value,
                           0.75f, 0.15f)
                       .OnComplete(() =>
                       {
                           DOTween.To(() => { return tweenScale; },
                                      value => tweenScale = value,
                                      1f, 0.1f)
                                  .OnComplete(() =>
                                  {
                                      tweenBusy = false;
                                      OnButtonClose.Invoke();
                                  });
                       });
            }
        }
    }

    /// <summary>
    ///  Draws the close button as an overlay into the rendered view
    /// </summary>
    void DrawGUI()
    {
        // the handler may still be called after this component was destroyed
        if (this == null)
            return;



        if (closeButtonImage != null)
        {
            GL.PushMatrix();
            // Bottom at Screen.height and top at 0 make y grow downward, so the rect below sits
            // from the top-left corner.
            GL.LoadPixelMatrix(0, Screen.width, Screen.height, 0);

            float buttonSize = Screen.height * buttonRelativeDrawSize;

            float scaledSize = buttonSize * tweenScale;
            // halfOff keeps the button's center fixed while it scales. Example: height 1000 gives
            // size 100 and margin 25. At scale 0.75 the button is 75 px at (37.5, 37.5), centered
            // on (75, 75).
            float halfOff = (buttonSize - scaledSize) / 2f;
            float margin = buttonSize * 0.25f;
            Rect buttonRect = new Rect(halfOff + margin, (halfOff + margin), scaledSize, scaledSize);
            Graphics.DrawTexture(buttonRect, closeButtonImage);
            GL.PopMatrix();
        }
    }
}
