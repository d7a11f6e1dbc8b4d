using UnityEngine;

/// <summary>
/// Fades a sky material and the scene fog from black to stored target values after play starts; the
/// targets are captured with the Get Sky values menu.
/// </summary>
public class WorldFade : MonoBehaviour
{
   
    [SerializeField][Range(0, 4)]private float Duration= 4;
    public AnimationCurve TransitionCurve = new AnimationCurve(new Keyframe(0,0 ),new Keyframe(1,1 ));
    private float endtime;
    private float currenttime;
    private Color c01;
    private Color c02;
    private Color c03;
    private Color c04;
    private Color c05;
    private float f01;
    private float f02;
    private float f03;
    private float f04;
    private float f05;
    private float f06;
    private float f07;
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
        // sharedMaterials[0] is the material asset itself, so every renderer using it sees the
        // fade, and in the editor changes made during play stay in the asset.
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
            RenderSettings.fogColor = c05;
            // Start values for the fog distances, from which Update interpolates toward fogStart
            // and fogEnd.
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
    /// Copies the material's current values and the fog distances into the serialized fields that
    /// serve as fade targets.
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
    /// Writes the stored targets back; the fog color is taken from GroundFogColor.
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
        // Runs for the first 9 seconds of play, longer than the largest Duration of 4, so the
        // curve keeps being evaluated past its end for the remaining frames.
        if (Application.isPlaying && currenttime < 9)
        {           
                currenttime += Time.deltaTime;
                c01 = Color.Lerp(Color.black, atmosphereColor, TransitionCurve.Evaluate(currenttime / Duration));
                mat.SetColor("_atmosphere", c01);
                c02 = Color.Lerp(Color.black, lightskyColor, TransitionCurve.Evaluate(currenttime / Duration));
                mat.SetColor("_LightSkyColor", c02);
                c03 = Color.Lerp(Color.black, darkSkyColor, TransitionCurve.Evaluate(currenttime/ Duration));
                mat.SetColor("_DarkSkyColor", c03);
                c04 = Color.Lerp(Color.black, HorizonColor, TransitionCurve.Evaluate(currenttime/ Duration));
                mat.SetColor("_HorizonColor", c04);
                // LerpUnclamped lets a curve value above 1 push the fog color past GroundFogColor,
                // while the Color.Lerp calls above stop at their targets.
                c05 = Color.LerpUnclamped(Color.black, GroundFogColor, TransitionCurve.Evaluate((currenttime / Duration)*1));
                mat.SetColor("_GroundFogColor", c05);
                RenderSettings.fogColor = c05;            
                // Fog distances use four times the curve time, so they finish at a quarter of
                // Duration; with Duration 4 the fog distances arrive after 1 s and the colors
                // after 4 s.
                f01 = Mathf.LerpUnclamped(-50, fogStart, TransitionCurve.Evaluate((currenttime/ Duration)*4));
                f02 = Mathf.LerpUnclamped(-49, fogEnd, TransitionCurve.Evaluate((currenttime / Duration)*4));
                ///set fog distances
                RenderSettings.fogEndDistance = f02;
                RenderSettings.fogStartDistance = f01;
                // Starscape starts from 1 and sun orbit from 0.8, matching the values set in
                // Start.
                f03 = Mathf.Lerp(1, Starscape, TransitionCurve.Evaluate(currenttime / Duration));
                // Wind is not faded; its target value is written every frame.
                f04 = WindPower;
                f05 = Mathf.Lerp(0, CloudCover, TransitionCurve.Evaluate(currenttime / Duration));
                f06 = Mathf.Lerp(0.8f, SunOrbit, TransitionCurve.Evaluate(currenttime / Duration));
                f07 = Mathf.Lerp(0, HorizonHeight, TransitionCurve.Evaluate(currenttime / Duration));
                mat.SetFloat("_Starscape", f03);
                mat.SetFloat("_Wind", f04);
                mat.SetFloat("_CloudCover", f05);
                mat.SetFloat("_SunOrbit", f06);
                mat.SetFloat("_HorizonHeight", f07);           
        }
    }    
}
