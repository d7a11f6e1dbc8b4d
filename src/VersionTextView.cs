/*
 * Fills the attached Text with the build version, the build number in parentheses and, on a second
 * line, the build date.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class VersionTextView : MonoBehaviour
{
    void Start()
    {
        GetComponent<Text>().text = "Version " + BuildDetails.Version + " (" + BuildDetails.BuildNumber + ")\n" + BuildDetails.BuildDate;
    }
}
