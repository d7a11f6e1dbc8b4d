using UnityEngine;

/// <summary>
/// Opens the companion app's page in the platform's store.
/// </summary>
public class ExternalAppLauncher : MonoBehaviour
{
    [SerializeField]
    private string androidStoreUrl;
    [SerializeField]
    private string iosStoreUrl;

    public void OpenCompanionApp_Android()
    {
        Application.OpenURL(androidStoreUrl);
    }

    public void OpenCompanionApp_IOS()
    {
        Application.OpenURL(iosStoreUrl);
    }
}
