/*
 * Shows a message matching a Vuforia initialization error. When its button is pressed, it hands
 * that same error back through OnButtonClicked. The click listener is added in Awake and removed
 * in OnDestroy. SetErrorMessage stores the error, fixes the button label and picks one of three
 * serialized messages.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;

public class VuforiaErrorPopupView : AbstractPopupView
{
    [SerializeField] Text textField;
    [SerializeField] Button button;
    [SerializeField] Text buttonTextfield;

    [SerializeField]
    string genericError = "Er is helaas iets misgegaan. Probeer de AR-scanner opnieuw op te starten.";
    [SerializeField]
    string cameraNoAccess = "Voor het gebruik van de AR-scanner hebben we toestemming nodig om je camera te gebruiken.";
    [SerializeField]
    string deviceNotSupported = "Helaas ondersteunt je smartphone niet de AR-scanner.";

    /// <summary>
    /// Receives the error stored by the latest SetErrorMessage call; a click does nothing while
    /// this is unassigned.
    /// </summary>
    public Action<VuforiaUnity.InitError> OnButtonClicked;

    private VuforiaUnity.InitError error;

    private void Awake()
    {
        button.onClick.AddListener(ButtonClicked);
    }

    private void OnDestroy()
    {
        button.onClick.RemoveListener(ButtonClicked);
    }

    void ButtonClicked()
    {
        if (OnButtonClicked == null)
            return;
    
        OnButtonClicked(error);
    }

    public void SetErrorMessage(VuforiaUnity.InitError initError)
    {
        error = initError;
        // The button label is the same for every error.
        buttonTextfield.text = "TORNAR";

        switch (initError)
        {
            case VuforiaUnity.InitError.INIT_NO_CAMERA_ACCESS:
                textField.text = cameraNoAccess;
                break;
            case VuforiaUnity.InitError.INIT_DEVICE_NOT_SUPPORTED:
                textField.text = deviceNotSupported;
                break;
            // Any error other than missing camera access or an unsupported device shows the
            // generic message.
            default:
                textField.text = genericError;
                break;
        }
    }
}
