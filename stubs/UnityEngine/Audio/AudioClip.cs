// Stand-in for Unity's AudioClip (UnityEngine.AudioClip): a silent clip whose length is samples over frequency.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private AudioClip()
        {
        }

        public int samples { get; private set; }

        public int frequency { get; private set; }

        /// <summary>Seconds: samples / frequency.</summary>
        public float length
        {
            get { return frequency > 0 ? (float)samples / frequency : 0f; }
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            var clip = new AudioClip { samples = lengthSamples, frequency = frequency };
            clip.name = name;
            return clip;
        }
    }
}
