/*
 * Shows a hidden tutorial image after a startup delay and fades it in over one second. It stays
 * until the show duration ends or the left mouse button is released, then fades out over one
 * second and is hidden again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[RequireComponent(typeof(Image))]
public class UITutorialFade : MonoBehaviour
{
    private Image img;
    private float alpha;
    [SerializeField] private bool playOnStart = true;
    [SerializeField] private float startupDelay = 3f;
    [SerializeField] private float showDuration = 4f;
    
    // Start is called before the first frame update
    void Start()
    {
        // The search includes this object itself, so it returns the Image that RequireComponent
        // guarantees.
        img = GetComponentInChildren<Image>(true);
        // Keeps the authored alpha as the fade-in target, because each play sets alpha to 0.
        alpha = img.color.a;
        img.enabled = false;
        
        if(playOnStart) Play();
    }

    public void Play()
    {
        StartCoroutine(HandleFadeOverTime());
    }

    private IEnumerator HandleFadeOverTime()
    {
        yield return new WaitForSeconds(startupDelay);
        img.enabled = true;
        img.color = new Color(img.color.r, img.color.g, img.color.b, 0);
        img.DOFade(alpha, 1);
        
        float time = 0f;
        
        // GetMouseButtonUp is true only on the frame of release, and it is checked from the first
        // frame, so a click during the fade-in ends the display early.
        while (time < showDuration && !Input.GetMouseButtonUp(0))
        {
            time += Time.deltaTime;
            yield return null;
        }
        img.DOFade(0, 1).OnComplete(() =>
        {
            img.enabled = false;
        });
    }
}
