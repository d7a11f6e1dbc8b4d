/*
 * Popup whose back button hides it on every click but raises BackButtonClickedSignal at most once
 * per enable, because OnEnable clears the guard.
 */
using UnityEngine;
using UnityEngine.UI;

public class NoGyroscoopPopupView : AbstractPopupView
{
    [SerializeField] private Button backButton;
    private bool buttonWasClicked;

    private void Start()
    {
        backButton.onClick.AddListener(OnBackButtonClicked);
    }

    private void OnEnable()
    {
        buttonWasClicked = false;
    }
    
    void OnBackButtonClicked()
    {
        Hide();
        // Hide runs even on repeat clicks; only the signal is guarded.
        if (!buttonWasClicked && BackButtonClickedSignal != null)
        {
            BackButtonClickedSignal.Invoke();
            buttonWasClicked = true;
        }
    }
}
