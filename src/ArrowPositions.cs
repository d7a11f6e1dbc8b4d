/*
 * At startup, moves the right arrow further right and the left arrow further left by offsets that
 * grow with the screen's width-to-height ratio, interpolated linearly between a ratio of about 4:3
 * and about 16:9.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArrowPositions : MonoBehaviour
{
    [SerializeField] private Image RightArrow;
    [SerializeField] private Image LeftArrow;

    // Start is called before the first frame update
    void Start()
    {
        Vector2 currentRightArrowPos = this.RightArrow.rectTransform.anchoredPosition;
        Vector2 currentLeftArrowPos = this.LeftArrow.rectTransform.anchoredPosition;

        float valueX = this.MapToValueBasedOnScreenAspectRatio(450f, 530f);
        this.RightArrow.rectTransform.anchoredPosition = new Vector2(currentRightArrowPos.x + valueX, currentRightArrowPos.y);

        float valueX_Left = this.MapToValueBasedOnScreenAspectRatio(470, 620f);
        this.LeftArrow.rectTransform.anchoredPosition = new Vector2(currentLeftArrowPos.x - valueX_Left, currentRightArrowPos.y);
    }

    /// <summary>
    /// Linear map from aspect ratio to value, clamped to the ratio range: at 1.556 the gap from
    /// 1.778 is 0.222, the step is 80 / 0.444 ≈ 180.2, and the result is 530 − 40 = 490; ratios at
    /// or below 1.334 give minValue, and ratios at or above 1.778 give maxValue.
    /// </summary>
    float MapToValueBasedOnScreenAspectRatio(float minValue, float maxValue, float minScreenAspectRatio = 1.334f, float maxScreenAspectRatio = 1.778f)
    {
        float fullScreenRatio = maxScreenAspectRatio - minScreenAspectRatio;
        float currentScreenRatio = Mathf.Clamp((float)Screen.width / Screen.height, minScreenAspectRatio, maxScreenAspectRatio);
        float missingScreenRatio = maxScreenAspectRatio - currentScreenRatio;

        float absMov = Mathf.Abs(maxValue - minValue);
        float stepValue = absMov / fullScreenRatio;

        float missingSteps = stepValue * missingScreenRatio;

        float targetValue = maxValue - missingSteps;
        return (targetValue);
    }
}
