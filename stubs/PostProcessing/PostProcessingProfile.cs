// Stand-in for Post Processing v1's profile asset (UnityEngine.PostProcessing): the bloom and vignette models.
namespace UnityEngine.PostProcessing
{
    public class PostProcessingProfile : ScriptableObject
    {
        public BloomModel bloom = new BloomModel();
        public VignetteModel vignette = new VignetteModel();
    }
}
