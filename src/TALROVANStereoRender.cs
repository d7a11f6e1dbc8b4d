using UnityEngine;
using UnityEngine.PostProcessing;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

// This is an extension of Unity's StereoController, that is compatible with all
// post effects that don't read depth via Camera.depthNormalsTexture.
[RequireComponent(typeof(Camera))]
public class TALROVANStereoRender : MonoBehaviour {

    static public float CardboardLocalCamRotY = 0.0f;

    [Range(0.1f, 100.0f)] [SerializeField]
    private float eyeDistanceMultiplier = 1.0f;
    public static float CardboardEyeDistance = 5.3f;
    public static float CardboardFloorDistance = 3.1f;
    public static float CardboardLocalCamDist = 0.032f;
    public static float CardboardEyeFOV = 100.0f;

    public static bool AllowDirectRendering = true;
    // Applied when rendering the 2 eyes to its proper location on the output
    // screen.
    [SerializeField] private Material drawTextureBlitMaterial;

    // For filtering the render texture after postFX has been applied.
    [SerializeField] private Material flipScreenBlitMaterial;

    // Texture asset to help diminish the harsh edges of the round viewport lens.
    [SerializeField] private Texture softEyeMask;
    [SerializeField] private Material fadeMaterial;

    [SerializeField] private bool debugShowIndicators = false;
    [SerializeField] private bool debugShowGUI = false;


    private GoogleCardboardHeadTracking googleHeadTracking;

    private Camera leadingCam;
    private Camera leftEyeCam;
    private Camera rightEyeCam;
    private Camera postProcessCam;

    private Rect leftEyeScreenRect;
    private Rect rightEyeScreenRect;
    private Rect fullPixelRect;

    // For rendering uncropped eye images if screen size on a device is too
    // small.
    private RenderTexture screenOverflowRT;

    // Holds output from each stereoEffect.
    private RenderTexture flipOutputRT;
    private Texture2D debugRedDot;

    private Texture2D black;

    private bool debugIsExpanded = false;

    public System.Action AfterUIOverlayDrawn;

    private bool showUIOverlay = true;

    void Awake() {
        InitializeCameras();

        black = new Texture2D(1, 1, TextureFormat.ARGB32, false);
        //   set the pixel values
        black.SetPixel(0, 0, Color.black);

        //   Apply the changes
        black.Apply(updateMipmaps: false, makeNoLongerReadable: true);
    }

    IEnumerator Start() {
        // Wait until the eye cameras are properly attached.
        while (leftEyeCam == null || rightEyeCam == null) yield return null;

        SetPhysicalSizeCompensation();
        InitDebugOptions();
    }

    public void ReplacePostProcess()
    {
        PostProcessingBehaviour post = this.GetComponent<PostProcessingBehaviour>();
        if(post) {
            GameObject.DestroyImmediate(post);
        }

        PostProcessingProfile profile = ScriptableObject.CreateInstance<PostProcessingProfile>();
        VignetteModel.Settings settings = new VignetteModel.Settings();
        settings.intensity = 0.1f;
        VignetteModel model = new VignetteModel();
        model.settings = settings;
        profile.vignette = model;
        model.enabled = true;
        PostProcessingBehaviour ppb = this.gameObject.AddComponent<PostProcessingBehaviour>();
        ppb.profile = profile;
    }

    void OnDestroy() {

        // Release render texture from memory.
        if (screenOverflowRT != null) Destroy(screenOverflowRT);
        if (flipOutputRT != null) Destroy(flipOutputRT);
    }

    public void HideUIOverlays()
    {
        showUIOverlay = false;
    }

    public void ShowUIOverlays()
    {
        showUIOverlay = true;
    }

    public void ResetOrientation()
    {
        if (googleHeadTracking != null)
        {
            googleHeadTracking.ResetOrientation();
        }
    }

    public void TweenYaw(float yaw, float travelTime, DG.Tweening.Ease ease)
    {
        if (googleHeadTracking != null)
        {
            googleHeadTracking.TweenYaw(yaw, travelTime, ease);
        }
    }

    // Creates cameras for left and right eye, then adds a post-process camera.
    // Creates them as children of the attached camera.
    private void InitializeCameras() {

        googleHeadTracking = GetComponentInChildren<GoogleCardboardHeadTracking>();

        leadingCam = GetComponent<Camera>();

        // For per-eye images.
        leftEyeCam = CreateNewCamera("Left");
        rightEyeCam = CreateNewCamera("Right");

        if (fadeMaterial != null) {
            leftEyeCam.gameObject.AddComponent<TALROVANScreenFade>().Material = fadeMaterial;
            rightEyeCam.gameObject.AddComponent<TALROVANScreenFade>().Material = fadeMaterial;
        }

        // Camera for rendering two stacked framebuffer images.
        postProcessCam = CreateNewCamera("Post");

        TALROVANRenderEventDispatcher ced = postProcessCam.gameObject.AddComponent<TALROVANRenderEventDispatcher>();
        ced.PreRender += PostprocessCam_PreRender;
        ced.RenderImage += PostprocessCam_RenderImage;
    }


    // Creates an empty child camera.
    private Camera CreateNewCamera(string suffix) {

        GameObject newObj = new GameObject("TALROVANEye_" + suffix);
        newObj.transform.parent = transform; //parent to this object
        newObj.transform.localPosition = Vector3.zero;
        newObj.transform.localRotation = Quaternion.identity;
        return newObj.AddComponent<Camera>();
    }

    bool SetPhysicalSizeCompensation() {
        if (leftEyeCam == null || rightEyeCam == null)
        {
            return false;
        }
        Vector2 phoneSize = ScreenHelper.GetScreenSizeCM(false);

        // Horizontal viewport span of both eyes as a fraction of screen width: each eye gets
        // CardboardEyeDistance cm. With 5.3 cm and a 12 cm wide screen, xSide = 10.6 / 12 ≈ 0.883,
        // so each eye is about 0.44 wide.
        float xSide = CardboardEyeDistance * 2.0f / phoneSize.x;
        float ySide = CardboardEyeDistance / phoneSize.y;
        // Bottom offset as a fraction of screen height. Subtracting half the eye distance lowers
        // the viewport. With 3.1, 5.3 and a 6.5 cm tall screen, (3.1 - 2.65) / 6.5 ≈ 0.069.
        float distToFloor = (CardboardFloorDistance - (CardboardEyeDistance / 2.0f)) / phoneSize.y; //减去CardboardEyeDistance / 2.0f是由于之前的计算仅考虑了FOV60的情况，90度Viewport FOV缩小了一般，所以Viewport的高度也减半了，距离下方边缘就会多出一大块，此处进行一些修正。
        float eyeWidth = xSide / 2.0f;

        // The two eye rects meet at the horizontal centre, 0.5. The left rect ends there and the
        // right rect starts there, with the same width and height.
        leftEyeScreenRect = new Rect(0.5f - eyeWidth, distToFloor, eyeWidth, ySide);
        rightEyeScreenRect = new Rect(0.5f, distToFloor, eyeWidth, ySide);

        float left = leftEyeScreenRect.xMin * Screen.width;
        float bottom = leftEyeScreenRect.yMin * Screen.height;
        float right = rightEyeScreenRect.xMax * Screen.width;
        float top = rightEyeScreenRect.yMax * Screen.height;

        // This is the same value as bottom above, since leftEyeScreenRect.yMin equals distToFloor.
        float bottomOffset = distToFloor * Screen.height; //screen offset from bottom

        float height = Mathf.CeilToInt(top - bottom);
        // Converted to GUI-style pixel space with the origin at the top, so y is measured down
        // from the top edge. Width and height are rounded up so the overflow texture covers every
        // covered pixel.
        fullPixelRect = new Rect(left, Screen.height - height - bottomOffset, Mathf.CeilToInt(right - left), height);


        // See if we're on a device with too small a screen, or we rolled our
        // own eye separation offset and won't fit on one screen.
        bool offScreen = (leftEyeScreenRect.xMin < 0.0f ||
                          leftEyeScreenRect.yMin < 0.0f ||
                          leftEyeScreenRect.yMax > 1.0f);

        // Either case switches both eyes to render into one offscreen texture, which is later
        // drawn over fullPixelRect. Any previous texture is destroyed first so a recalculation
        // does not leak GPU memory.
        if (!AllowDirectRendering || offScreen)
        {

            if (screenOverflowRT != null) {
                Destroy(screenOverflowRT);
            }

            screenOverflowRT = new RenderTexture((int)fullPixelRect.width,
              (int)fullPixelRect.height,
              16, RenderTextureFormat.Default);

            screenOverflowRT.filterMode = FilterMode.Trilinear;
            screenOverflowRT.wrapMode = TextureWrapMode.Clamp;
            screenOverflowRT.antiAliasing = QualitySettings.antiAliasing;

            // Set the eye cams to render to the mono - we'll copy into our side by
            // side in the post render.
            ApplySmallDeviceRT();

            // Returns true only when the overflow texture is in use. Otherwise a texture built
            // earlier is released, so the eyes render directly again.
            return true;
        }
        if (screenOverflowRT != null)
        {
            Destroy(screenOverflowRT);
            screenOverflowRT = null;
        }
        return false;
    }
    private void LateUpdate()
    {
        UpdateCameras();
        
        // Keep it updated in case the user changes FOV, camera viewport, or other settings at
        // runtime.
        ApplySmallDeviceRT();
        
        // Update culling mask at runtime
        ApplyDebugCullingMasks();
    }

    private void UpdateCameras() {

        UpdateLeadingCamera();
        UpdateVRProjection(leftEyeCam, true, leftEyeScreenRect);
        UpdateVRProjection(rightEyeCam, false, rightEyeScreenRect);
        UpdatePostCamera();
    }

    private void UpdateLeadingCamera() {

        // The leadingCam doesn't drive any stereo effects; it only clears the
        // screen to black and renders nothing itself.
        leadingCam.clearFlags = CameraClearFlags.SolidColor;
        leadingCam.backgroundColor = Color.black;
        // A culling mask of 0 renders no layers, so this camera only clears to black beneath the
        // eye cameras.
        leadingCam.cullingMask = 0;
    }

    private void UpdateVRProjection(Camera cam, bool left, Rect rect) {

        // Inherit these properties from the leading camera.
        cam.nearClipPlane = leadingCam.nearClipPlane;
        cam.farClipPlane = leadingCam.farClipPlane;
        cam.fieldOfView = CardboardEyeFOV;
        // Depth is one above the leading camera, so the eyes draw after the black clear.
        cam.depth = leadingCam.depth + 1; // In front.
        cam.clearFlags = CameraClearFlags.SolidColor;
        cam.backgroundColor = Color.black;

        // Bypass VR if we're using a screenOverflowRT for small devices.
        if (screenOverflowRT != null)
        {
            // While rendering into the shared overflow texture, each eye fills its half of that
            // texture, not its physical screen rect.
            cam.rect = new Rect(left ? 0 : 0.5f, 0, 0.5f, 1); // left or right half of screen.
        }
        else
        {
            cam.rect = rect;
        }
        // Aspect must be recomputed after the rect changes, or the projection keeps the old ratio.
        cam.ResetAspect();

        // Update eye camera position and rotation.
        Vector3 pos = cam.transform.localPosition;
        // The eyes are offset by opposite signs and scaled by eyeDistanceMultiplier. With 0.032
        // and 1.0, the cameras sit 0.064 apart.
        cam.transform.localPosition = new Vector3((left ? CardboardLocalCamDist * -eyeDistanceMultiplier : CardboardLocalCamDist * eyeDistanceMultiplier), pos.y, pos.z);
        // The yaw toe-in is mirrored between the two eyes.
        cam.transform.localEulerAngles = new Vector3(0, left ? CardboardLocalCamRotY : -CardboardLocalCamRotY);
    }

    private void UpdatePostCamera() {

        // Depth is above every other camera, so this camera renders last and receives the finished
        // frame for drawing and post effects.
        postProcessCam.depth =
          Mathf.Max(new float[] { leadingCam.depth, leftEyeCam.depth,
                                                    rightEyeCam.depth }) + 1;

        postProcessCam.nearClipPlane = 0.5f;
        postProcessCam.farClipPlane = 1.0f;
        postProcessCam.cullingMask = 0;
        // No clear, so the eye images already on screen stay in place.
        postProcessCam.clearFlags = CameraClearFlags.Nothing;



    }
    private void ApplySmallDeviceRT()
    {
        // For when we're using a single screen.  Otherwise, targetTexture == null
        // and the eyecams render single cam stereo on each half of the screen.
        leftEyeCam.targetTexture = screenOverflowRT;
        rightEyeCam.targetTexture = screenOverflowRT;

    }

    void PostprocessCam_PreRender()
    {
        //我也不知道为什么，只能在PreRender中进行判断。
        if (this == null)
        {
            return;
        }
        //也是一定要在这里进行判断，详细原因还在搜索中。
        if (screenOverflowRT != null)
        {
            GL.PushMatrix();

            GL.LoadPixelMatrix(0f, Screen.width, Screen.height, 0f);
            // Blits the side-by-side overflow texture onto the physical eye area of the screen.
            Graphics.DrawTexture(fullPixelRect, screenOverflowRT, drawTextureBlitMaterial);
            GL.PopMatrix();

        }
    }

    void PostprocessCam_RenderImage(RenderTexture source, RenderTexture destination)
    {
        if (this == null)
        {
            return;
        }
        ApplyImagePostFX(source, destination);
    }

    // Manually handle multiple postFX.
    private void ApplyImagePostFX(RenderTexture source, RenderTexture destination) {

        // Find all postFX that have been added to this camera.
        MonoBehaviour[] allComponents = GetComponents<MonoBehaviour>();
        Dictionary<MonoBehaviour, MethodInfo> stereoEffects =
          new Dictionary<MonoBehaviour, MethodInfo>();

        foreach (MonoBehaviour script in allComponents)
        {
            // Only run if it has an OnRenderImage and it's enabled, and it's not
            // this script.
            if (script != this && script.enabled)
            {
                // Binding flags of int.MaxValue include private methods, where Unity effects
                // usually declare OnRenderImage.
                MethodInfo method = System.Array.Find(
                  script.GetType().GetMethods((BindingFlags)int.MaxValue),
                  item => item.Name == "OnRenderImage");

                if (method != null)
                {
                    // Effects run in GetComponents order. The dictionary keys are unique
                    // components, so Add cannot throw here.
                    stereoEffects.Add(script, method);
                }
            }
        }

        if (stereoEffects.Count == 0)
        {
            return;
        }

        int count = 0;
        foreach (KeyValuePair<MonoBehaviour, MethodInfo> kv in stereoEffects)
        {
            count++;
            try
            {
                // Only the last effect writes to destination. Earlier ones write to flipOutputRT,
                // and that result is copied back into source for the next effect.
                bool isLastStereoEffect = (count == stereoEffects.Count);
                if (!isLastStereoEffect)
                {
                    // Only the last effect needs to write to the destination
                    // RenderTexture. Other effects simply write to a temp render
                    // texture, which gets flipped and reused for the next stereoEffect.
                    kv.Value.Invoke(kv.Key, new System.Object[] { source, flipOutputRT });
                    // flipOutputRT is still null or wrongly sized on the first call, so the first
                    // pass gets no valid target.
                    FlipOutput(source);
                }
                else
                {
                    kv.Value.Invoke(kv.Key, new System.Object[] { source, destination });
                }
            }
            catch (System.Exception e)
            {
                // A failing effect is logged and skipped, and the remaining effects still run.
                Debug.LogError(e.Message + e.StackTrace);
            }
        }
    }

    private void FlipOutput(RenderTexture source)
    {
        // Recycle the output render texture.
        if (flipOutputRT == null || flipOutputRT.width != source.width ||
            flipOutputRT.height != source.height)
        {
            if (flipOutputRT != null)
            {
                Destroy(flipOutputRT);
            }
            flipOutputRT = new RenderTexture(source.width, source.height,
                                             source.depth, source.format);
        }
        // Copies the intermediate result back into source, so the next effect reads it.
        Graphics.Blit(flipOutputRT, source, flipScreenBlitMaterial);
    }

    // =====================================================================
    // Drawing functions
    private void OnGUI() {
        if (showUIOverlay)
        {
            DrawPostRenderOverlay();
            if (AfterUIOverlayDrawn != null)
            {
                AfterUIOverlayDrawn();
            }
        }
        DrawDebugUI();
    }
    private void DrawPostRenderOverlay()
    {
        // Draw a letterboxed soft edge mask over each eye.
        if(softEyeMask != null)
        {
            RenderTexture.active = flipOutputRT;
            GL.PushMatrix();
            GL.LoadPixelMatrix(0f, Screen.width, Screen.height, 0f);
            Rect tempRect = fullPixelRect;
            tempRect.xMin = Mathf.Max(0, tempRect.xMin);
            tempRect.xMax = Mathf.Min(Screen.width, tempRect.xMax);
            tempRect.yMin = Mathf.Max(0, tempRect.yMin);
            tempRect.yMax = Mathf.Min(Screen.height, tempRect.yMax);

            // The mask is drawn twice over the clamped area: once over the left half, then
            // mirrored over the right half by using a negative width.
            tempRect.width /= 2;
            Graphics.DrawTexture(tempRect, softEyeMask);
            tempRect.x += tempRect.width * 2;
            tempRect.width = -tempRect.width;
            Graphics.DrawTexture(tempRect, softEyeMask);


            // Eye mask doesn't extend to edges, so draw black anywhere that the
            // eyecams don't draw.
            Graphics.DrawTexture(new Rect(0, fullPixelRect.yMax, Screen.width, Screen.height - fullPixelRect.yMax), black);
            Graphics.DrawTexture(new Rect(0, 0, fullPixelRect.xMin, Screen.height), black);
            Graphics.DrawTexture(new Rect(fullPixelRect.xMax, 0, Screen.width - fullPixelRect.xMax, Screen.height), black);
            Graphics.DrawTexture(new Rect(0, 0, Screen.width, fullPixelRect.yMin), black);

            GL.PopMatrix();
            RenderTexture.active = null;
        }
    }

    private void InitDebugOptions()
    {
        if (!debugShowIndicators)
        {
            return;
        }
        if (debugRedDot == null)
        {
            debugRedDot = new Texture2D(1, 1, TextureFormat.RGB24, false);
            debugRedDot.SetPixel(0, 0, Color.red);
            debugRedDot.Apply();
        }
        if (leftEyeCam != null)
        {
            // Each eye gets its own indicator layer, 30 for the left and 31 for the right,
            // matching the masks in ApplyDebugCullingMasks.
            AddDebugPrimitive(leftEyeCam, 30);
        }
        if (rightEyeCam != null)
        {
            AddDebugPrimitive(rightEyeCam, 31);
        }
    }
    private void AddDebugPrimitive(Camera cam, int layer)
    {
        GameObject go = GameObject.CreatePrimitive(PrimitiveType.Sphere);
        // The sphere is scaled from the near plane and placed at 1.5 times that distance, so it is
        // never clipped.
        float scale = cam.nearClipPlane * 0.1f;
        go.name = "DebugRedDot";
        go.layer = layer;
        go.transform.localScale = new Vector3(scale, scale, scale);
        go.transform.parent = cam.transform;//转换为第一人称摄像机的本地坐标；
        go.transform.localPosition = new Vector3(0, 0, cam.nearClipPlane*1.5f);
        go.transform.localRotation = Quaternion.identity;
        Material mat = go.GetComponent<MeshRenderer>().material;
        mat.mainTexture = debugRedDot;
    }
    private void ApplyDebugCullingMasks()
    {
        if (debugShowIndicators)
        {
            if (leftEyeCam != null)
            {
                // int.MaxValue clears only bit 31, so the left eye hides layer 31.
                int leftCullingMask = int.MaxValue; // everything but layer 31 (the right eye's indicator)
                leftEyeCam.cullingMask = leftEyeCam.cullingMask & leftCullingMask;
            }
            if (rightEyeCam != null)
            {
                int rightCullingMask = ~((1 << 30)); // everything but layer 30 (the left eye's indicator)
                rightEyeCam.cullingMask = rightEyeCam.cullingMask & rightCullingMask;
            }
        }
    }
    private void DrawDebugUI()
    {
        if (!debugShowGUI)
        {
            return;
        }
        var prev = GUI.matrix; //先方阵
        // Scales all debug GUI by 2. The previous matrix is restored at the end so other OnGUI
        // code is unaffected.
        GUI.matrix *= Matrix4x4.Scale(Vector3.one * 2f); //在乘以缩放矩阵之后再进行绘制，这样所有的GUI对象都会被放大2倍了。
        var cachePoint = new Vector2(300f, 100f);
        this.debugIsExpanded = GUI.Toggle(new Rect(cachePoint.x + 25f, cachePoint.y, 300f, 20f), this.debugIsExpanded,
          this.debugIsExpanded ? "Collapse" : "Expand");
        if (debugIsExpanded)
        {
            if (GUI.Button(new Rect(cachePoint.x + 25f, cachePoint.y + 100f, 35f, 20f), "-"))
            {
                TALROVANStereoRender.CardboardEyeDistance -= .05f;
                // Distance changes alter the screen rects, so they must be recomputed. Rotation
                // and FOV are applied each frame in LateUpdate.
                SetPhysicalSizeCompensation();
            }
            if (GUI.Button(new Rect(cachePoint.x + 65f, cachePoint.y + 100f, 35f, 20f), "+"))
            {
                TALROVANStereoRender.CardboardEyeDistance += .05f;
                SetPhysicalSizeCompensation();
            }
            if (GUI.Button(new Rect(cachePoint.x + 25f, cachePoint.y + 125f, 35f, 20f), "-"))
            {
                TALROVANStereoRender.CardboardFloorDistance -= .05f;
                SetPhysicalSizeCompensation();
            }
            if (GUI.Button(new Rect(cachePoint.x + 65f, cachePoint.y + 125f, 35f, 20f), "+"))
            {
                TALROVANStereoRender.CardboardFloorDistance += .05f;
                SetPhysicalSizeCompensation();
            }
            if (GUI.Button(new Rect(cachePoint.x + 25f, cachePoint.y + 150f, 35f, 20f), "-"))
            {
                TALROVANStereoRender.CardboardLocalCamRotY -= .5f;
            }
            if (GUI.Button(new Rect(cachePoint.x + 65f, cachePoint.y + 150f, 35f, 20f), "+"))
            {
                TALROVANStereoRender.CardboardLocalCamRotY += .5f;
            }
            if (GUI.Button(new Rect(cachePoint.x + 25f, cachePoint.y + 175f, 35f, 20f), "-"))
            {
                TALROVANStereoRender.CardboardEyeFOV -= 5;
            }
            if (GUI.Button(new Rect(cachePoint.x + 65f, cachePoint.y + 175f, 35f, 20f), "+"))
            {
                TALROVANStereoRender.CardboardEyeFOV += 5;
            }
            GUI.enabled = true;
            GUI.Label(new Rect(cachePoint.x + 110f, cachePoint.y + 100f, 300f, 300f), "CardboardEyeDistance: " + CardboardEyeDistance + "\n"
                + "CardboardFloorDistance: " + CardboardFloorDistance + "\n"
                + "identityLocalCamRotY: " + CardboardLocalCamRotY + "\n"
                + "eyeFOV: " + CardboardEyeFOV
                );
        }
        GUI.matrix = prev; //最后再把矩阵还原
    }
}
