using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A button that gives a short press bounce when tapped and then raises OnClick. Taps are ignored
/// while this component is disabled.
/// </summary>
[RequireComponent(typeof(Button))]
public class ButtonAnimated : MonoBehaviour
{
    public UnityEvent OnClick = new UnityEvent();

    [SerializeField]
    private float pressScale = 0.9f;
    [SerializeField]
    private float pressTime = 0.2f;

    private Vector3 restScale;

    private void Awake()
    {
        restScale = transform.localScale;

        GetComponent<Button>().onClick.AddListener(OnButtonClicked);
    }

    private void OnButtonClicked()
    {
        if (!isActiveAndEnabled)
        {
            return;
        }

        // Shrinks and springs back; a tap during the bounce restarts it from the rest scale.
        transform.DOKill();
        transform.localScale = restScale;
        transform.DOPunchScale(restScale * (pressScale - 1f), pressTime);

        OnClick.Invoke();
    }
}
