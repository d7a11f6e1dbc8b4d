/*
 * Drives the intro screen. A load screen stays up until the device benchmark reports done and then
 * fades out; if the benchmark was already ready or is skipped, the load screen vanishes at once.
 * One second later the continue button becomes usable. Clicking it fades the ambient audio and
 * loads the Menu2D scene, while the continue screen, kept across the scene load, fades out and
 * destroys itself. A separate button opens a companion app for the current platform.
 */
using UI.ErrorManagement;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class IntroView : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup loadScreen;
    [SerializeField]
    private CanvasGroup continueScreen;
    [SerializeField]
    private Button continueButton;
    [SerializeField]
    private Text continueText;
    [SerializeField]
    private ButtonAnimated otherAppButton;
    [SerializeField]
    private float fadeTime = 0.9f;
    [SerializeField]
    private DevicePerformanceIndicator performanceBenchmark;

    private AudioSource ambience;

    private void Awake()
    {
        // Keeps the continue screen alive through the scene load, so its fade-out can finish over
        // the next scene.
        DontDestroyOnLoad(continueScreen);
        
        // A benchmark that is already ready would never fire its signals, so the skip path runs
        // directly.
        if (!performanceBenchmark.Ready)
        {
            performanceBenchmark.BenchmarkDoneSignal = OnBenchmarkDone;
            performanceBenchmark.BenchmarkSkippedSignal = OnBenchmarkSkipped;
        }
        else
       {
            OnBenchmarkSkipped();
        }
    }

    private void Start()
    {
        continueScreen.gameObject.SetActive(true);
        if (continueButton)
        {
            continueButton.onClick.AddListener(OnContinueButtonClicked);
        }

        if (otherAppButton)
        {
            otherAppButton.OnClick.AddListener(OnOtherAppButtonClicked);
        }

        ambience = GetComponentInChildren<AudioSource>();

        if (ambience != null)
        {
            // Starts silent and fades up to the volume set on the source, beginning one second in,
            // matching the one-second delayed playback.
            float volume = ambience.volume;
            ambience.volume = 0;
            ambience.DOFade(volume, 1.5f).SetDelay(1f);
            ambience.PlayDelayed(1);
        }
    }

    private void RemoveEventListeners()
    {
        if (continueButton)
        {
            continueButton.onClick.RemoveListener(OnContinueButtonClicked);
        }

        if (otherAppButton)
        {
            otherAppButton.OnClick.RemoveListener(OnOtherAppButtonClicked);
        }
    }

    private void OnBenchmarkSkipped()
    {
        HideLoadScreen(true);
    }

    private void OnBenchmarkDone()
    {
        HideLoadScreen();
    }

    private void HideLoadScreen(bool instant = false)
    {
        if (instant)
        {
            LoadScreenOnComplete();
        }
        else
        {
            // LoadScreenOnComplete runs only after the fade, so the continue button's one-second
            // delay counts from the end of the fade.
            loadScreen.DOFade(0f, fadeTime).OnComplete(() => { LoadScreenOnComplete(); });
        }
    }

    private void LoadScreenOnComplete()
    {
        loadScreen.gameObject.SetActive(false);
        StartCoroutine(EnableContinueButton());
    }

    private IEnumerator EnableContinueButton()
    {
        yield return new WaitForSeconds(1f);

        if (continueButton)
        {
            continueText.gameObject.SetActive(true);
            continueButton.interactable = true;
        }
    }

    private void OnContinueButtonClicked()
    {
        continueText.gameObject.SetActive(false);
        // Disabling the button stops a second click from loading the scene twice.
        continueButton.interactable = false;
        HandleTransition("Menu2D");
    }

    private void HandleTransition(string sceneName)
    {

        if (otherAppButton)
        {
            otherAppButton.enabled = false;
        }

        FadeAudio();
        // LoadScene takes effect on the next frame, so the fade below still starts; the continue
        // screen survives the load because of Awake.
        SceneManager.LoadScene(sceneName);
        continueScreen.DOFade(0f, fadeTime).
            OnComplete(() => { Destroy(continueScreen.gameObject); });
    }

    private void FadeAudio()
    {
        if (ambience != null)
        {
            // Killing the source's tweens stops the startup fade-in, which would otherwise keep
            // raising the volume against this fade-out.
            DOTween.Kill(ambience);
            ambience.DOFade(0f, 0.65f);
        }
    }

    private void OnOtherAppButtonClicked()
    {
        // Ignores clicks during the first second after the app started.
        if(Time.realtimeSinceStartup < 1f)
        {
            return;
        }

        if (Application.platform == RuntimePlatform.Android)
        {
            GetComponent<ExternalAppLauncher>().OpenCompanionApp_Android();
        }
        else
        {
            GetComponent<ExternalAppLauncher>().OpenCompanionApp_IOS();
        }
    }

    private void OnDestroy()
    {
        RemoveEventListeners();
    }

}
