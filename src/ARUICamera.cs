/*
 * Copies the AR camera's projection onto the UI camera once, on the first Update, so both render
 * aligned.
 */
using UnityEngine;

public class ARUICamera : MonoBehaviour
{
    [SerializeField] private Camera uiCamera;
    [SerializeField] private Camera arCamera;

    private bool sync;

    private void Update()
    {
        if (!sync)
        {
            uiCamera.projectionMatrix = arCamera.projectionMatrix;

            sync = true;
        }
    }
}
