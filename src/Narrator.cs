/*
 * Moves a narrator between an off-screen anchor and an on-screen anchor and plays a voice clip
 * while it is shown. StartNarrator starts a coroutine that shows the narrator, waits inDelay, then
 * plays the clip. Update counts down the clip's length and then calls StopNarrator. StopNarrator
 * stops the audio, cancels any pending start, and hides the narrator one second later.
 * LerpPosition eases the narrator toward its target anchor with a vertical bob, and parents it
 * back to the off-screen anchor once it returns. Scene transition events block talking from
 * fade-out until the next scene loads.
 */
using CYTELIX.SceneTransitions;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Narrator : MonoBehaviour, ITransitionEventListener
{
    [SerializeField] private GameObject onScreenAnchor;
    [SerializeField] private GameObject offScreenAnchor;
    [SerializeField] private float floatMultiplier = 1f;

    private GameObject targetAnchor;

    private Animator animator;
    private AudioSource audioSource;

    private bool bIsTalking;
    /// <summary>
    /// True from StartNarrator until the narrator comes back within 2 units of the off-screen
    /// anchor; LerpPosition only moves the narrator while this is true.
    /// </summary>
    private bool narratorOnScreen;

    /// <summary>
    /// Seconds of speech left; Talking counts it down and stops the narrator at zero.
    /// </summary>
    private float talkDuration;

    private Coroutine moveOutRoutine;
    private Coroutine moveInRoutine;

    bool bCanTalk = true;
	
    public bool GetIsTalking { get { return bIsTalking; } }

	void Awake ()
    {
        animator = GetComponent<Animator>();
        audioSource = GetComponent<AudioSource>();
	}

    void Start()
    {
        // Without an off-screen anchor, targetAnchor stays null and LerpPosition does nothing.
        targetAnchor = offScreenAnchor;
        
        if(offScreenAnchor)
        {
            transform.SetParent(offScreenAnchor.transform);
            transform.localPosition = Vector3.zero;
        }
    }

    void Update()
    {
        Talking();
        LerpPosition();
    }

    public void NotifySceneChangeEvent(SceneChangeEventType type, BaseTransitionPayload transitionPayload)
    {
        if (type == SceneChangeEventType.BeforeFadeOut)
        {            
            StopNarrator();
            // StopNarrator cancels a pending talk; one started from now until the next scene loads
            // checks this flag and aborts.
            bCanTalk = false;
        }
        else if (type == SceneChangeEventType.AfterSceneLoad)
        {
            bCanTalk = true;
        }
    }

    // This will move the narrator, say a sentence with an animation and will move back
    public void StartNarrator(AudioClip audioClip, string title, string description, float inDelay = 2f)
    {
        // The video feed starts at once, not after inDelay.
        StartNarrator(audioClip, inDelay);
        
        if(FindObjectOfType<VideoFeed>())
        {
            FindObjectOfType<VideoFeed>().Play(title, description);
        }
    }

    public void StartNarrator(AudioClip audioClip, float inDelay = 2f)
    {
        if (!audioClip)
        {
            return;
        }
        
        // Cancels a pending hide so a stop followed quickly by a start does not send the narrator
        // back off-screen.
        if (moveOutRoutine != null)
        {
            StopCoroutine(moveOutRoutine);
            moveOutRoutine = null;
        }

        moveInRoutine = StartCoroutine(MoveInScreenAndStartTalkAfterSeconds(inDelay, audioClip));

        narratorOnScreen = true;
        // Dispatched when the call is made, before the delay ends and speech begins.
        WorldEventDispatcher.Instance.DispatchEvent(WorldEventType.Narrator_StartTalk, this, null);
    }

    // Narrator immidiately and move back 
    public void StopNarrator()
    {        
        if (FindObjectOfType<VideoFeed>())
        {
            FindObjectOfType<VideoFeed>().Stop();
        }

        if (audioSource.isPlaying)
        {
            audioSource.Stop();
        }
        
        // Cancels a talk still waiting out its start delay.
        if (moveInRoutine != null)
        {
            StopCoroutine(moveInRoutine);
            moveInRoutine = null;
        }

        bIsTalking = false;
        talkDuration = 0f;

		// Coroutines cannot start on an inactive object, so an inactive narrator keeps its target
		// anchor.
		if(gameObject.activeSelf)
			moveOutRoutine = StartCoroutine(MoveOutOfScreenAfterSeconds(1));
        
        SetTalking(bIsTalking);

        WorldEventDispatcher.Instance.DispatchEvent(WorldEventType.Narrator_StopTalking, this, null);
    }

    void Show()
    {
        if (!onScreenAnchor)
        {
            return;
        }

        transform.SetParent(null);
        targetAnchor = onScreenAnchor;
    }

    void Hide()
    {
        if (!offScreenAnchor)
        {
            return;
        }

        targetAnchor = offScreenAnchor;
    }

    void Talking()
    {
        if (bIsTalking)
        {
            // Counts down in real seconds, so the talk ends when the clip's length has passed.
            talkDuration -= 1f * Time.deltaTime;

            if (talkDuration <= 0)
            {
                StopNarrator();            
            }
        }
    }

    void LerpPosition()
    {
        if (!targetAnchor)
        {
            return;
        }

        // The distance is always measured to the off-screen anchor, whatever the current target
        // is.
        float distance = Vector3.Distance(transform.position, offScreenAnchor.transform.position);

        if (targetAnchor == offScreenAnchor && distance < 2f && narratorOnScreen)
        {            
            transform.SetParent(offScreenAnchor.transform);
            transform.localPosition = Vector3.zero;
            narratorOnScreen = false;
        }

        if (narratorOnScreen == true)
        {
            // Each frame covers a deltaTime fraction of the remaining distance. The target bobs by
            // sin(2t) × 0.35 × floatMultiplier, so ±0.35 units at the default multiplier of 1.
            transform.position = Vector3.Lerp(transform.position, targetAnchor.transform.position + new Vector3(0f, Mathf.Sin(Time.time * 2f) * 0.35f* floatMultiplier, 0f), Time.deltaTime);
            transform.rotation = Quaternion.Slerp(transform.rotation, targetAnchor.transform.rotation, Time.deltaTime * 2);
        }
    }

    IEnumerator MoveInScreenAndStartTalkAfterSeconds(float delay, AudioClip audioClip)
    {
        Show();

        yield return new WaitForSeconds(delay);
        
        // Started while a transition runs, the narrator is left shown but silent.
        if (!bCanTalk)
        {
            yield break;
        }
        

        bIsTalking = true;
        // The talk lasts exactly the clip's length.
        talkDuration = audioClip.length;

        audioSource.clip = audioClip;
        audioSource.Play();
        
        SetTalking(bIsTalking);
    }

    IEnumerator MoveOutOfScreenAfterSeconds(float delay)
    {
        yield return new WaitForSeconds(delay);
        Hide();
    }

    void SetTalking(bool bTalking)
    {
        // Random.Range with int arguments excludes the upper bound, so RandTalk is set to 0.
        animator.SetInteger("RandTalk", Random.Range(0,1));
        animator.SetBool("IsTalking", bTalking);
    }
}

/// <summary>
/// Holds inspector-set rim and base colours, fresnel and rim power, exposed read-only.
/// </summary>
[System.Serializable]
public class NarratorShaderSettings
{
    [SerializeField] private Color rimColor = Color.yellow;

    [SerializeField] private Color baseColor = Color.white;
    [SerializeField] private float fresnel = 4.5f;
    [SerializeField] private float rimPower = 0.4f;
    
    public Color RimColor { get { return rimColor; } }

    public Color BaseColor { get { return baseColor; } }

    public float Fresnel { get { return fresnel; } }

    public float RimPower { get { return rimPower; } }
}
