/*
 * Fades a sky material and the scene fog in from black toward a set of target values once play
 * starts. The targets are serialized fields, filled in the editor by getColorData from the
 * material's current properties and the fog distances, and written back by setColorData. Start
 * blanks the material and pushes the fog distances to negative values. Update then moves each
 * property from its start value toward its target along TransitionCurve, driven by elapsed time
 * divided by Duration. Edits go to the renderer's first shared material, so every renderer using
 * that material changes with it.
 */
using UnityEngine;

public class WorldFade : MonoBehaviour
{
   
    /// <summary>
    /// Seconds over which the curve's time input runs from 0 to 1; with 4, the colors sample the
    /// curve at 0.5 after 2 seconds.
    /// </summary>
    [SerializeField][Range(0, 4)]private float Duration= 4;
    /// <summary>
    /// Maps the elapsed fraction to a blend factor; the default is a straight line, so the blend
    /// equals the fraction.
    /// </summary>
    public AnimationCurve TransitionCurve = new AnimationCurve(new Keyframe(0,0 ),new Keyframe(1,1 ));
    private float endtime;
    /// <summary>
    /// Seconds since Start, advanced by Update until it reaches 9, after which nothing more is
    /// written.
    /// </summary>
    private float currenttime;
    private Color currentAtmosphereColor;
    private Color currentLightSkyColor;
    private Color currentDarkSkyColor;
    private Color currentHorizonColor;
    private Color currentGroundFogColor;
    private float currentFogStart;
    private float currentFogEnd;
    private float currentStarscape;
    private float currentWindPower;
    private float currentCloudCover;
    private float currentSunOrbit;
    private float currentHorizonHeight;
   /// <summary>
   /// End state of the fade, captured by getColorData and restored by setColorData.
   /// </summary>
   [SerializeField] private Color atmosphereColor;
   [SerializeField] private Color lightskyColor;
   [SerializeField] private Color darkSkyColor;
   [SerializeField] private Color HorizonColor;
   [SerializeField] private Color GroundFogColor;
   [SerializeField] private float Starscape;
    [SerializeField] private float WindPower;
    [SerializeField] private float CloudCover;
    [SerializeField] private float SunOrbit;
    [SerializeField] private float HorizonHeight;
    [SerializeField] private float fogStart;
    [SerializeField] private float fogEnd;
    private Material mat;
    private Renderer rend;

	// Use this for initialization
	void Start () {

        currenttime = 0;
        rend = GetComponent<Renderer>();
        mat = rend.sharedMaterials[0];
        RenderSettings.fogColor=Color.black;
       
        endtime = TransitionCurve.keys[1].time / Duration;
      
        if (Application.isPlaying)
        {
            /// setting the base colors and values
            mat.SetColor("_atmosphere", Color.black );
            mat.SetColor("_LightSkyColor", Color.black);
            mat.SetColor("_DarkSkyColor", Color.black);
            mat.SetColor("_HorizonColor", Color.black);
            mat.SetColor("_GroundFogColor", Color.black);
            RenderSettings.fogColor = currentGroundFogColor;
            // Both fog distances start negative and are moved toward fogStart and fogEnd in
            // Update.
            RenderSettings.fogEndDistance = -50;
            RenderSettings.fogStartDistance = -49;
            mat.SetFloat("_Starscape",1 );
            mat.SetFloat("_Wind",0 );
            mat.SetFloat("_CloudCover", 1);
            mat.SetFloat("_SunOrbit", 0.8f);
            mat.SetFloat("_HorizonHeight",0 );
        }
    }

    /// <summary>
    /// Copies the material and fog settings as they are now into the target fields, so the look set
    /// up in the editor becomes the end state of the fade.
    /// </summary>
    public void getColorData()
    {
        
        rend = GetComponent<Renderer>();
        mat = rend.sharedMaterials[0];
        atmosphereColor = mat.GetColor("_atmosphere");
        lightskyColor = mat.GetColor("_LightSkyColor");
        darkSkyColor = mat.GetColor("_DarkSkyColor");
        HorizonColor = mat.GetColor("_HorizonColor");
        GroundFogColor = mat.GetColor("_GroundFogColor");
        Starscape = mat.GetFloat("_Starscape");
        WindPower = mat.GetFloat("_Wind");
        CloudCover =  mat.GetFloat("_CloudCover");
        SunOrbit = mat.GetFloat("_SunOrbit");
        HorizonHeight =mat.GetFloat("_HorizonHeight");
        fogStart = RenderSettings.fogStartDistance;
        fogEnd = RenderSettings.fogEndDistance;
    }

    /// <summary>
    /// Writes the stored targets back onto the material and fog, the inverse of getColorData.
    /// </summary>
    public void setColorData()
    {
        /// setting the base colors and values
        rend = GetComponent<Renderer>();
        mat = rend.sharedMaterials[0];
        mat.SetColor("_atmosphere", atmosphereColor);
        mat.SetColor("_LightSkyColor", lightskyColor);
        mat.SetColor("_DarkSkyColor", darkSkyColor);
        mat.SetColor("_HorizonColor", HorizonColor);
        mat.SetColor("_GroundFogColor", GroundFogColor);
        mat.SetFloat("_Starscape", Starscape);
        mat.SetFloat("_Wind", WindPower);
        mat.SetFloat("_CloudCover", CloudCover);
        mat.SetFloat ("_SunOrbit", SunOrbit);
        mat.SetFloat("_HorizonHeight", HorizonHeight);
        RenderSettings.fogEndDistance = fogEnd;
        RenderSettings.fogStartDistance = fogStart;
        RenderSettings.fogColor = GroundFogColor;
    }
	
    [ContextMenu("Get Sky values")]
    void getcolors()
    {
        getColorData();
    }
    [ContextMenu("Set Sky values")]
    void setcolors()
    {
        setColorData();
    }



    // Update is called once per frame
    void Update()
    {      
        // The 9-second cutoff does not depend on Duration; with Duration at most 4, the fraction
        // has passed 2 by then, so the curve is still sampled beyond its last key for a while.
        if (Application.isPlaying && currenttime < 9)
        {           
                currenttime += Time.deltaTime;
                currentAtmosphereColor = Color.Lerp(Color.black, atmosphereColor, TransitionCurve.Evaluate(currenttime / Duration));
                mat.SetColor("_atmosphere", currentAtmosphereColor);
                currentLightSkyColor = Color.Lerp(Color.black, lightskyColor, TransitionCurve.Evaluate(currenttime / Duration));
                mat.SetColor("_LightSkyColor", currentLightSkyColor);
                currentDarkSkyColor = Color.Lerp(Color.black, darkSkyColor, TransitionCurve.Evaluate(currenttime/ Duration));
                mat.SetColor("_DarkSkyColor", currentDarkSkyColor);
                currentHorizonColor = Color.Lerp(Color.black, HorizonColor, TransitionCurve.Evaluate(currenttime/ Duration));
                mat.SetColor("_HorizonColor", currentHorizonColor);
                // LerpUnclamped lets curve values outside 0..1 carry the color past black or past
                // the target; the *1 leaves the fraction unchanged.
                currentGroundFogColor = Color.LerpUnclamped(Color.black, GroundFogColor, TransitionCurve.Evaluate((currenttime / Duration)*1));
                mat.SetColor("_GroundFogColor", currentGroundFogColor);
                RenderSettings.fogColor = currentGroundFogColor;            
                // Fog uses four times the fraction, so it finishes first: with Duration 4 and the
                // default curve, at 0.5 s the fraction is 0.5 and the start distance sits halfway
                // from -50 to fogStart, reaching it at 1 s.
                currentFogStart = Mathf.LerpUnclamped(-50, fogStart, TransitionCurve.Evaluate((currenttime/ Duration)*4));
                currentFogEnd = Mathf.LerpUnclamped(-49, fogEnd, TransitionCurve.Evaluate((currenttime / Duration)*4));
                ///set fog distances
                RenderSettings.fogEndDistance = currentFogEnd;
                RenderSettings.fogStartDistance = currentFogStart;
                currentStarscape = Mathf.Lerp(1, Starscape, TransitionCurve.Evaluate(currenttime / Duration));
                // Wind is set straight to its target instead of fading.
                currentWindPower = WindPower;
                currentCloudCover = Mathf.Lerp(0, CloudCover, TransitionCurve.Evaluate(currenttime / Duration));
                currentSunOrbit = Mathf.Lerp(0.8f, SunOrbit, TransitionCurve.Evaluate(currenttime / Duration));
                currentHorizonHeight = Mathf.Lerp(0, HorizonHeight, TransitionCurve.Evaluate(currenttime / Duration));
                mat.SetFloat("_Starscape", currentStarscape);
                mat.SetFloat("_Wind", currentWindPower);
                mat.SetFloat("_CloudCover", currentCloudCover);
                mat.SetFloat("_SunOrbit", currentSunOrbit);
                mat.SetFloat("_HorizonHeight", currentHorizonHeight);           
        }
    }    
}
