// Stand-in for Unity's AudioListener (UnityEngine.AudioListener): the listener component and the global volume.
using StandIn;

namespace UnityEngine
{
    public sealed class AudioListener : Behaviour
    {
        private static float volumeValue = 1f;

        static AudioListener()
        {
            Engine.Resetting += () => volumeValue = 1f;
        }

        public static float volume
        {
            get { return volumeValue; }
            set { volumeValue = value; }
        }
    }
}
