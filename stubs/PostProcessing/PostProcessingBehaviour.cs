// Stand-in for Post Processing v1's camera component (UnityEngine.PostProcessing): holds the profile; draws nothing.
namespace UnityEngine.PostProcessing
{
    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
    }
}
