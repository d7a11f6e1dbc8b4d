// Stand-in for Unity's ParticleSystem (UnityEngine.ParticleSystem): play state only; no particles.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        private bool playing;

        public bool isPlaying
        {
            get { return playing; }
        }

        public void Play()
        {
            playing = true;
        }

        public void Stop()
        {
            playing = false;
        }
    }
}
