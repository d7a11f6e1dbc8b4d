/*
 * Popup with back and continue buttons. The first click on either button raises that button's
 * signal. After that, both buttons are ignored until the popup is enabled again. Neither handler
 * hides the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class SmallDevicePopupView : AbstractPopupView
{
    [SerializeField] private Button backButton;
    [SerializeField] private Button continueButton;
    /// <summary>
    /// Shared by both buttons, so only one choice is reported per showing.
    /// </summary>
    private bool buttonWasClicked;
    // Start is called before the first frame update
    void Start()
    {
        backButton.onClick.AddListener(OnBackButtonClicked);
        continueButton.onClick.AddListener(OnContinueButtonClicked);
    }

    private void OnEnable()
    {
        buttonWasClicked = false;
    }
    
    void OnContinueButtonClicked()
    {
        if (!buttonWasClicked)
        {
            // The null-conditional call skips an unassigned signal but still sets the guard, so
            // later clicks stay ignored.
            ContinueButtonClickedSignal?.Invoke();
            buttonWasClicked = true;
        }
    }

    void OnBackButtonClicked()
    {
        if (!buttonWasClicked)
        {
            BackButtonClickedSignal?.Invoke();
            buttonWasClicked = true;
        }
    }
}
