/*
 * Popup whose back and continue buttons each raise the matching base-class signal, and which lets
 * only the first click with a listener through until the popup is enabled again.
 */
using UnityEngine;
using UnityEngine.UI;

public class BadPerformancePopupView : AbstractPopupView
{
    [SerializeField]
    private Button backButton;
    [SerializeField]
    private Button continueButton;

    private bool buttonWasClicked;

    private void Start()
    {
        backButton.onClick.AddListener(OnBackButtonClicked);
        continueButton.onClick.AddListener(OnContinueButtonClicked);
    }

    private void OnEnable()
    {
        // Reset on every enable, so a popup shown again after Hide accepts one more click.
        buttonWasClicked = false;
    }

    private void OnContinueButtonClicked()
    {
        if (!buttonWasClicked && ContinueButtonClickedSignal != null)
        {
            ContinueButtonClickedSignal();
            buttonWasClicked = true;
        }
    }

    private void OnBackButtonClicked()
    {
        if (!buttonWasClicked && BackButtonClickedSignal != null)
        {
            BackButtonClickedSignal();
            buttonWasClicked = true;
        }
    }
}
