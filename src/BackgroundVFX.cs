/*
 * Drives the background look for a collectible category: SetNewVFX tweens the cylinder material's
 * shader properties and each iceberg's opacity over half a second with DOTween, while Update eases
 * the bloom settings toward the category's post-processing profile every frame. Awake gives the
 * PostProcessingBehaviour its own clone of its profile, so the per-frame bloom writes land on the
 * clone and not on the assigned asset. Start caches the iceberg renderers and the starting bloom
 * values, so SetNewVFX must not run before Start, and RefreshBackground works only after at least
 * one SetNewVFX call.
 */
using UnityEngine;
using UnityEngine.PostProcessing;
using DG.Tweening;

public class BackgroundVFX : MonoBehaviour
{
    [SerializeField] MeshRenderer CylindarMeshRenderer;
    [SerializeField] GameObject IceBergGroup;
    [SerializeField] private PostProcessingBehaviour PostProcessingBehaviour;

    /// <summary>
    /// Last category passed to SetNewVFX, which RefreshBackground reapplies; calling
    /// RefreshBackground before any SetNewVFX dereferences null.
    /// </summary>
    private CollectibleCategory collectibleCategory;
    private MeshRenderer[] iceBergMeshRenderers;

    /// <summary>
    /// Bloom target taken from the category; it is null until the first SetNewVFX, which keeps
    /// Update idle.
    /// </summary>
    private PostProcessingProfile targetPostProcessProfile;
    /// <summary>
    /// Working bloom values that Update blends toward the target and writes back to the profile
    /// each frame.
    /// </summary>
    BloomModel.Settings currentBloomSettings;

    private void Awake()
    {
        // Instantiate clones the profile asset, so later writes to bloom change only this clone.
        PostProcessingProfile profile = Instantiate(PostProcessingBehaviour.profile);
        profile.name = "Generated Post-Profile";
        this.PostProcessingBehaviour.profile = profile;
    }

    // Start is called before the first frame update
    void Start()
    {
        iceBergMeshRenderers = IceBergGroup.GetComponentsInChildren<MeshRenderer>();
        // Read after Awake has swapped in the clone, so the blend starts from the clone's current
        // bloom.
        this.currentBloomSettings = this.PostProcessingBehaviour.profile.bloom.settings;
    }

    public void RefreshBackground()
    {
        this.SetNewVFX(this.collectibleCategory);
    }

    public void SetNewVFX(CollectibleCategory newCollectibleCategory)
    {
        collectibleCategory = newCollectibleCategory;

        VFXData vFXData = collectibleCategory.vfxData;
        this.targetPostProcessProfile = collectibleCategory.PostProcessingProfile;
        float animationDuration = 0.5f;
        float delay = 0.01f;
        Ease easeType = Ease.InOutQuad;

        // Killing the tweens that target this material first stops a half-finished transition from
        // an earlier call from competing with the new one for the same properties.
        DOTween.Kill(CylindarMeshRenderer.material);
        // Every tween waits 0.01 s and then runs for 0.5 s with in-out quad easing; each string is
        // the shader property it drives.
        CylindarMeshRenderer.material.DOColor(vFXData.Color, "_Color", animationDuration).SetDelay(delay).SetEase(easeType);
        CylindarMeshRenderer.material.DOColor(vFXData.Caustic, "_Caustic", animationDuration).SetDelay(delay).SetEase(easeType);
        CylindarMeshRenderer.material.DOFloat(vFXData.WaveSpeed01, "_Wavespeed01", animationDuration).SetDelay(delay).SetEase(easeType);
        CylindarMeshRenderer.material.DOFloat(vFXData.WaveSpeed02, "_Wavespeed02", animationDuration).SetDelay(delay).SetEase(easeType);
        CylindarMeshRenderer.material.DOColor(vFXData.DistanceColor_Top, "_DistanceColor_Top", animationDuration).SetDelay(delay).SetEase(easeType);
        CylindarMeshRenderer.material.DOFloat(vFXData.Caustics_Strength, "_Caustics_Strength", animationDuration).SetDelay(delay).SetEase(easeType);
        CylindarMeshRenderer.material.DOColor(vFXData.DistanceColor_Bottom, "_DistanceColor_Bottom", animationDuration).SetDelay(delay).SetEase(easeType);
        CylindarMeshRenderer.material.DOFloat(vFXData.DistanceColor_Gradient, "_DistanceColor_Gradient", animationDuration).SetDelay(delay).SetEase(easeType);
        // Switches are set at once as 1 or 0 instead of being tweened, so they flip at the start
        // of the transition while the numeric values are still blending.
        CylindarMeshRenderer.material.SetInt("_DistanceColor_UseNoise", vFXData.DistanceColor_UseNoise ? 1 : 0);
        CylindarMeshRenderer.material.DOFloat(vFXData.DistanceColor_NoiseTiling, "_DistanceColor_NoiseTiling", animationDuration).SetDelay(delay).SetEase(easeType);
        CylindarMeshRenderer.material.DOFloat(vFXData.DistanceColor_NoiseGradient, "_DistanceColor_NoiseGradient", animationDuration).SetDelay(delay).SetEase(easeType);
        CylindarMeshRenderer.material.DOFloat(vFXData.DistanceColor_NoiseStrength, "_DistanceColor_NoiseStrength", animationDuration).SetDelay(delay).SetEase(easeType);
        CylindarMeshRenderer.material.SetInt("_DistanceColor_UseGradientColor", vFXData.DistanceColor_UseGradientColor ? 1 : 0);
        CylindarMeshRenderer.material.SetInt("_DistanceColor_Noise_FlipMask", vFXData.DistanceColor_Noise_FlipMask ? 1 : 0);
        CylindarMeshRenderer.material.SetInt("_DistanceColor_Noise_SwitchUVCoords", vFXData.DistanceColor_Noise_SwitchUVCoords ? 1 : 0);
        CylindarMeshRenderer.material.SetInt("_DistanceColor_Noise_Gradient_OnlyReadWhiteNoise", vFXData.DistanceColor_Noise_Gradient_OnlyReadWhiteNoise ? 1 : 0);
        CylindarMeshRenderer.material.DOFloat(vFXData.Caustics_Noise_Tiling, "_Caustics_Noise_Tiling", animationDuration).SetDelay(delay).SetEase(easeType);
        CylindarMeshRenderer.material.DOFloat(vFXData.Caustics_Noise_Strength, "_Caustics_Noise_Strength", animationDuration).SetDelay(delay).SetEase(easeType);
        CylindarMeshRenderer.material.SetInt("_Caustics_UseNoise", vFXData.Caustics_UseNoise ? 1 : 0);
        CylindarMeshRenderer.material.SetInt("_Caustics_UseHighlight", vFXData.Caustics_UseHighlight ? 1 : 0);
        CylindarMeshRenderer.material.DOFloat(vFXData.Caustics_Highlight_Intensity, "_Caustics_Highlight_Intensity", animationDuration).SetDelay(delay).SetEase(easeType);
        CylindarMeshRenderer.material.DOFloat(vFXData.Caustics_Highlight_Spread, "_Caustics_Highlight_Spread", animationDuration).SetDelay(delay).SetEase(easeType);

        // Each iceberg renderer's material has its old tweens killed and gets a new opacity tween;
        // no other iceberg property changes.
        foreach (MeshRenderer mr in iceBergMeshRenderers)
        {
            DOTween.Kill(mr.material);
            mr.material.DOFloat(vFXData.IceBergOpacity, "_Opacity", animationDuration).SetDelay(delay).SetEase(easeType);
        }
    }

    private void Update()
    {
        if (this.targetPostProcessProfile == null) return;
        BloomModel.Settings targetBloomSettings = this.targetPostProcessProfile.bloom.settings;
        // A factor of deltaTime × 3 closes a fixed share of the remaining gap each frame. At 60
        // fps that share is 0.05, so an intensity moving from 1 to 3 reads 1.1 after one frame and
        // is within about 5% of the gap after one second. Mathf.Lerp clamps the factor to 1, so a
        // frame longer than a third of a second jumps straight to the target.
        this.currentBloomSettings.bloom.intensity = Mathf.Lerp(this.currentBloomSettings.bloom.intensity, targetBloomSettings.bloom.intensity, Time.deltaTime * 3);
        this.currentBloomSettings.bloom.threshold = Mathf.Lerp(this.currentBloomSettings.bloom.threshold, targetBloomSettings.bloom.threshold, Time.deltaTime * 3);
        this.currentBloomSettings.bloom.softKnee = Mathf.Lerp(this.currentBloomSettings.bloom.softKnee, targetBloomSettings.bloom.softKnee, Time.deltaTime * 3);
        this.currentBloomSettings.bloom.radius = Mathf.Lerp(this.currentBloomSettings.bloom.radius, targetBloomSettings.bloom.radius, Time.deltaTime * 3);
        // Assigned back every frame, even after the values have settled.
        this.PostProcessingBehaviour.profile.bloom.settings = this.currentBloomSettings;
    }
}

/// <summary>
/// Read-only per-category values set in the Inspector; SetNewVFX sends IceBergOpacity to each
/// iceberg's _Opacity and every other value to a matching property on the cylinder material.
/// </summary>
[System.Serializable]
public class VFXData
{
    /// <summary>
    /// The getters below are the only access, so other code cannot change these values at runtime;
    /// the booleans become 1 or 0 shader switches.
    /// </summary>
    [SerializeField] Color color;
    [SerializeField] Color caustic;
    [SerializeField] float waveSpeed01;
    [SerializeField] float waveSpeed02;
    [SerializeField] Color distanceColor_Top;
    [SerializeField] float caustics_Strength;
    [SerializeField] Color distanceColor_Bottom;
    [SerializeField] float distanceColor_Gradient;
    [SerializeField] bool distanceColor_UseNoise;
    [SerializeField] float distanceColor_NoiseTiling;
    [SerializeField] float distanceColor_NoiseGradient;
    [SerializeField] float distanceColor_NoiseStrength;
    [SerializeField] bool distanceColor_UseGradientColor;
    [SerializeField] bool distanceColor_Noise_FlipMask;
    [SerializeField] bool distanceColor_Noise_SwitchUVCoords;
    [SerializeField] bool distanceColor_Noise_Gradient_OnlyReadWhiteNoise;
    [SerializeField] float caustics_Noise_Tiling;
    [SerializeField] float caustics_Noise_Strength;
    [SerializeField] bool caustics_UseNoise;
    [SerializeField] bool caustics_UseHighlight;
    [SerializeField] float caustics_Highlight_Intensity;
    [SerializeField] float caustics_Highlight_Spread;
    [SerializeField] float iceBergOpacity;

    public Color Color => this.color;
    public Color Caustic => this.caustic;
    public float WaveSpeed01 => this.waveSpeed01;
    public float WaveSpeed02 => this.waveSpeed02;
    public Color DistanceColor_Top => this.distanceColor_Top;
    public float Caustics_Strength => this.caustics_Strength;
    public Color DistanceColor_Bottom => this.distanceColor_Bottom;
    public float DistanceColor_Gradient => this.distanceColor_Gradient;
    public bool DistanceColor_UseNoise => this.distanceColor_UseNoise;
    public float DistanceColor_NoiseTiling => this.distanceColor_NoiseTiling;
    public float DistanceColor_NoiseGradient => this.distanceColor_NoiseGradient;
    public float DistanceColor_NoiseStrength => this.distanceColor_NoiseStrength;
    public bool DistanceColor_UseGradientColor => this.distanceColor_UseGradientColor;
    public bool DistanceColor_Noise_FlipMask => this.distanceColor_Noise_FlipMask;
    public bool DistanceColor_Noise_SwitchUVCoords => this.distanceColor_Noise_SwitchUVCoords;
    public bool DistanceColor_Noise_Gradient_OnlyReadWhiteNoise => this.distanceColor_Noise_Gradient_OnlyReadWhiteNoise;
    public float Caustics_Noise_Tiling => this.caustics_Noise_Tiling;
    public float Caustics_Noise_Strength => this.caustics_Noise_Strength;
    public bool Caustics_UseNoise => this.caustics_UseNoise;
    public bool Caustics_UseHighlight => this.caustics_UseHighlight;
    public float Caustics_Highlight_Intensity => this.caustics_Highlight_Intensity;
    public float Caustics_Highlight_Spread => this.caustics_Highlight_Spread;
    public float IceBergOpacity => this.iceBergOpacity;
}
