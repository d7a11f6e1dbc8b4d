/*
 * Plays a creature's footstep, vocal, heartbeat, breathing and stomp sounds through 3D audio
 * sources. Start adds an AudioSource with linear rolloff to each foot, the mouth, and helper
 * objects it creates. It then starts the heartbeat and breathing loops and plays the stomp once.
 * Each frame, Update watches each foot's local X relative to the body centre. A large drop in X
 * arms that foot, and the next frame where X rises plays a random footstep clip, no sooner than
 * FootstepTimeOut after that foot's last one. The event functions and both Fire helpers look up
 * the AudioSource that Start added on their target, so Start must run before they are called.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioBehavior : MonoBehaviour {

    /// 
    /// Footstep Sounds
    /// 

    bool SpatialSounds;

    [Header("Settings for Footstep sounds"),Header(" ")]

    public bool FootstepsAvailable;
    float FootstepGain = 10;
    /// <summary>
    /// A foot is armed when its local X changes by less than this in one frame; the negative value
    /// means X must drop by more than 0.1 units.
    /// </summary>
    [SerializeField] float resetDistance = -0.1f;

    [SerializeField] float FootstepFalloffNear = 1.0f;
    [SerializeField] float FootstepFalloffFar = 1000.0f;
    [SerializeField] float FootstepVolume = 0.5f;
    /// <summary>
    /// Minimum number of seconds between two footsteps of the same foot.
    /// </summary>
    [SerializeField] float FootstepTimeOut = 0.5f;
    public bool createParticles;
    public GameObject ParticleSample;
    ParticleSystem PS;
    [SerializeField]
    private GameObject frontLeftFoot;
    [SerializeField]
    private GameObject frontRightFoot;
    [SerializeField]
    private GameObject rearLeftFoot;
    [SerializeField]
    private GameObject rearRightFoot;
    [SerializeField]
    private List<AudioClip> footsteps;
    

    /// <summary>
    /// Current and previous-frame local X for each foot: 1 is front right, 2 front left, 3 rear
    /// left and 4 rear right, as used in Update.
    /// </summary>
    float oldPos1;
    float pos1;
    float oldPos2;
    float pos2;
    float oldPos3;
    float pos3;
    float oldPos4;
    float pos4;

    /// <summary>
    /// Set when a foot's X drops past resetDistance, and cleared when its footstep fires, so each
    /// drop yields at most one step.
    /// </summary>
    bool stepArmed1;
    bool stepArmed2;
    bool stepArmed3;
    bool stepArmed4;

    float deltaX1;
    float deltaX2;
    float deltaX3;
    float deltaX4;
    float prevTime;

    /// <summary>
    /// Time.time of each foot's last footstep, compared against FootstepTimeOut.
    /// </summary>
    float lastFootStepTime1;
    float lastFootStepTime2;
    float lastFootStepTime3;
    float lastFootStepTime4;

    /// 
    /// Vocal Sounds
    /// 

    [Header("Settings for Vocal sounds"), Header(" ")]

    public bool VocalSoundsAvailable;
    [SerializeField] float VocalVolume = 0.4f;
    float VocalGain = 10;

    [SerializeField] float VocalFalloffNear = 1.0f;
    [SerializeField] float VocalFalloffFar = 2000.0f;

    [SerializeField]
    private List<AudioClip> randoms;
    
    float specialTimer;

    [SerializeField]
    private List<AudioClip> Roars;
    
    
    [SerializeField]
    private List<AudioClip> Specials;

    

    [SerializeField]
    private GameObject Mouth;

    GameObject specialRef;

    /// 
    /// Body Sounds
    /// 

    [Header("Settings for Heartbeat sounds"), Header(" ")]

    public bool BodySoundsAvailable;

    [SerializeField]
    private GameObject BodyCentre;
    [SerializeField]
    private AudioClip Heartbeat;
    [SerializeField]
    float BreathingVolume = 0.4f;
    float BeatGain = 5;


    [SerializeField] float BeatFalloffNear = 1.0f;
    [SerializeField] float BeatFalloffFar = 100.0f;

    [SerializeField]
    private AudioClip BreathingLoop;


    [SerializeField]
    private AudioClip Stomp;

    [SerializeField]
    float StompImpactVolume = 1;

    GameObject StompRef;
    // Use this for initialization
    void Start()
    {
        // PS is only set when a sample is assigned; Footstep and SoundImpact call PS.Play whenever
        // createParticles is on.
        if(ParticleSample!=null)
        {
            PS = ParticleSample.GetComponent<ParticleSystem>();
        }
        

        SpatialSounds = false;

        // Mouth and BodyCentre fall back to this object, so the audio setup and Update's
        // InverseTransformPoint calls have a target.
        if (Mouth == null)
        {
            Mouth = this.gameObject;
        }


        if (BodyCentre == null)
        {
            BodyCentre = this.gameObject;
        }

        AudioListener.volume = 1;
        stepArmed1 = false;
        stepArmed2 = false;
        stepArmed3 = false;
        stepArmed4 = false;

        // Because the timers start now, no footstep can fire during the first FootstepTimeOut
        // seconds.
        lastFootStepTime1 = Time.time;
        lastFootStepTime2 = Time.time;
        lastFootStepTime3 = Time.time;
        lastFootStepTime4 = Time.time;

        if (FootstepsAvailable)
        {

            InitAudio(frontLeftFoot, FootstepFalloffNear, FootstepFalloffFar, FootstepGain, FootstepVolume);
            InitAudio(frontRightFoot, FootstepFalloffNear, FootstepFalloffFar, FootstepGain, FootstepVolume);
            InitAudio(rearLeftFoot, FootstepFalloffNear, FootstepFalloffFar, FootstepGain, FootstepVolume);
            InitAudio(rearRightFoot, FootstepFalloffNear, FootstepFalloffFar, FootstepGain, FootstepVolume);
        }

        if (VocalSoundsAvailable)
        {
            InitAudio(Mouth, VocalFalloffNear, VocalFalloffFar, VocalGain, VocalVolume);

            // Specials get their own child source under the mouth, so a PlayOneShot there does not
            // change the clip on the mouth's own source.
            specialRef = new GameObject("specialRef"); specialRef.transform.parent = Mouth.transform;
            specialRef.transform.position = Mouth.transform.position;
            InitAudio(specialRef, VocalFalloffNear, VocalFalloffFar, VocalGain, VocalVolume);            
        }

        if(BodySoundsAvailable)
        {
            if (Heartbeat != null)
            {
                // The heartbeat's far distance is halved, so the default 100 becomes 50, and its
                // volume is fixed at 0.8.
                AudioSource AS = InitAudio(BodyCentre, BeatFalloffNear, BeatFalloffFar * 0.5f, BeatGain, 0.8f);
                AS.clip = Heartbeat;
                AS.loop = true;
                AS.Play();// And play it in it's new home!
            }
            if(Stomp!=null)
            {
                // StompRef plays the stomp once at start, and SoundImpact later reuses its
                // AudioSource.
                StompRef = new GameObject("StompRef"); StompRef.transform.parent = this.transform;
                StompRef.transform.position = transform.position;
                InitAudio(StompRef, BeatFalloffNear * 2, BeatFalloffFar * 2, BeatGain, StompImpactVolume);
                AudioSource AS = StompRef.GetComponent<AudioSource>();
                AS.clip = Stomp;
                AS.loop = false;
                AS.Play();
            }

            if (BreathingLoop != null)
            {
                // Breathing plays from its own child of the mouth, so its loop does not tie up the
                // mouth source used by roars and random sounds.
                GameObject BreathingRef = new GameObject("BreathingRef"); BreathingRef.transform.parent = Mouth.transform;
                BreathingRef.transform.position = Mouth.transform.position;
                InitAudio(BreathingRef, BeatFalloffNear, BeatFalloffFar, BeatGain, BreathingVolume);
                AudioSource AS = BreathingRef.GetComponent<AudioSource>();
                AS.clip = BreathingLoop;
                AS.loop = true;
                AS.Play();
            }
        }
    }

    /// 
    /// Initialise the audio settings
    /// 
    AudioSource InitAudio(GameObject source, float near, float far, float gain, float volume)
    {
        // Returns null for a missing object, such as an unassigned foot; every later lookup of
        // that object's AudioSource depends on this call having added one.
        if (source == null) return null;
        AudioSource currentAudioSource = source.AddComponent<AudioSource>();
        // With linear rolloff, volume falls steadily from minDistance to silence at maxDistance.
        currentAudioSource.rolloffMode = AudioRolloffMode.Linear;

        currentAudioSource.maxDistance = far;
        currentAudioSource.minDistance = near;
        // A spatialBlend of 1 makes the source fully 3D, and a dopplerLevel of 0 stops motion from
        // shifting its pitch.
        currentAudioSource.spatialBlend = 1.0f;
        currentAudioSource.dopplerLevel = 0.0f;


        currentAudioSource.volume = volume;
        return currentAudioSource;
    }


    void Update()
    {
        if (!FootstepsAvailable) return;
        if (frontRightFoot != null)
        {
            // On the first frame oldPos is 0, so the delta is the foot's whole local X.
            oldPos1 = pos1;
            // Tracks the foot's local X relative to the body.
            pos1 = BodyCentre.transform.InverseTransformPoint(frontRightFoot.transform.position).x;
            deltaX1 = (pos1 - oldPos1);

            if (deltaX1 < resetDistance)
            {
                stepArmed1 = true;
            }

            // Example: X goes from 0.30 to 0.15, a delta of -0.15 that arms the foot. Next frame
            // it goes from 0.15 to 0.18, a delta of 0.03 that fires the step if more than 0.5 s
            // have passed.
            if (stepArmed1 && deltaX1 > 0 && (Time.time - lastFootStepTime1) > FootstepTimeOut)
            {
                stepArmed1 = false;
                Footstep(frontRightFoot);
                lastFootStepTime1 = Time.time;
            }
        }

        // The same arm-and-fire logic for the other feet, each with its own state.
        if( frontLeftFoot != null)
        { 
            oldPos2 = pos2;
            pos2 = BodyCentre.transform.InverseTransformPoint(frontLeftFoot.transform.position).x;
            
            deltaX2 = (pos2 - oldPos2);
                        
            if (deltaX2 < resetDistance)
            {
                stepArmed2 = true;
            }
           
            if (stepArmed2 && deltaX2 > 0 && (Time.time - lastFootStepTime2) > FootstepTimeOut)
            {
                stepArmed2 = false;
                Footstep(frontLeftFoot);                
                lastFootStepTime2 = Time.time;
            }
           
        }

        if( rearLeftFoot != null)
        {        
            oldPos3 = pos3;
            pos3 = BodyCentre.transform.InverseTransformPoint(rearLeftFoot.transform.position).x;
            
            deltaX3 = (pos3 - oldPos3);
            
            if (deltaX3 < resetDistance)
            {
                stepArmed3 = true;
            }
           
            if (stepArmed3 && deltaX3 > 0 && (Time.time - lastFootStepTime3) > FootstepTimeOut)
            {
                stepArmed3 = false;
                Footstep(rearLeftFoot);                
                lastFootStepTime3 = Time.time;
            }
            
        }

        if( rearRightFoot != null)
        {         
            oldPos4 = pos4;
            pos4 = BodyCentre.transform.InverseTransformPoint(rearRightFoot.transform.position).x;
            
            deltaX4 = (pos4 - oldPos4);
            
            if (deltaX4 < resetDistance)
            {
                stepArmed4 = true;
            }
            
            if (stepArmed4 && deltaX4 > 0 && (Time.time - lastFootStepTime4) > FootstepTimeOut)
            {
                stepArmed4 = false;
                Footstep(rearRightFoot);
                lastFootStepTime4 = Time.time;
            }
        }
    }

    #region EVENT_FUNCTIONS

    /// 
    /// The following can be setup as needed - each function here can be called by objects that intersect, animation events, or timers.
    /// 

    void Footstep(GameObject foot)
    {
        if (!FootstepsAvailable) return;
        FireSoundEffectFromList(footsteps, foot, true, FootstepVolume);

        if (createParticles)
        {
            // The foot needs at least one child; the shared particle system is moved to that child
            // and replayed, so only one burst shows at a time.
            Transform T = foot.transform.GetChild(0);
            ParticleSample.transform.position = T.position;
            PS.Play();
        }
    }

    void SoundRoar()
    {
        if (!VocalSoundsAvailable) return;
        // With bPlayOneShot false, the volume argument is ignored and the mouth source's clip is
        // replaced and restarted.
        FireSoundEffectFromList(Roars, Mouth, false, 0);
        
    }


    void SoundSpecial()
    {
        if (!VocalSoundsAvailable) return;
        // PlayOneShot lets specials overlap each other on specialRef without cutting off the
        // current clip.
        FireSoundEffectFromList(Specials, specialRef, true, VocalVolume);
    }

    
    void SoundRandom()
    {
        if (!VocalSoundsAvailable) return;
        FireSoundEffectFromList(randoms, Mouth, false, 0);
    }

   
    void SoundImpact()
    {
        if (!BodySoundsAvailable) return;
        // An impact replays the Stomp clip on StompRef, and its particles appear at the front-left
        // foot's first child.
        FireSoundEffect(Stomp, StompRef);

       
        if (createParticles)
        {
            Transform T = frontLeftFoot.transform.GetChild(0);
            ParticleSample.transform.position = T.position;
            PS.Play();
        }
        
    }

    #endregion Event Functions
    /// 
    /// This is here so the caller just has to pass the source - and not care about AudiosOurce component or which audioclip to play, just use a random one from the given clip list.
    /// 
    void FireSoundEffectFromList(List<AudioClip> AudioClipList, GameObject SourceLocation, bool bPlayOneShot, float OneShotVolume)
    {
        // An empty list or a missing source plays nothing.
        if (AudioClipList.Count == 0) return;
        if (SourceLocation == null) return;

        AudioClip clip = AudioClipList[Random.Range(0, AudioClipList.Count)];
        
        AudioSource MyAudioSource = SourceLocation.GetComponent<AudioSource>();
        // If the random pick is already the source's clip, one more pick is made; that second pick
        // can still be the same clip.
        if (MyAudioSource.clip != clip)
        {
            MyAudioSource.clip = clip;
        }
        else
        {
            MyAudioSource.clip = AudioClipList[Random.Range(0, AudioClipList.Count)];
        }

        // A null entry in the list skips playback.
        if (MyAudioSource.clip == null) return;

        if (bPlayOneShot)
        {
            // PlayOneShot layers the clip over whatever is playing, while Play stops the source
            // and restarts it with the new clip.
            MyAudioSource.PlayOneShot(MyAudioSource.clip, OneShotVolume);
        }
        else
        {
            MyAudioSource.Play();
        }
       
    }

    ///
    /// /// This is here so the caller just has to pass the source - and not care about AudiosOurce component.
    /// Used for calls that only have a single audiosource - not in an array list.
    /// 
    void FireSoundEffect(AudioClip SingleAudioClip, GameObject SourceLocation)
    {
        if (SingleAudioClip == null) return;
        if (SourceLocation == null) return;

        AudioSource MyAudioSource = SourceLocation.GetComponent<AudioSource>();
        // The single clip replaces the source's current clip and restarts playback.
        MyAudioSource.clip = SingleAudioClip;
        MyAudioSource.Play();
    }
}
