// Stand-in for Unity's Time: values advanced by the stand-in's stepped frames.
using StandIn;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime
        {
            get { return Engine.DeltaTime; }
        }

        public static float unscaledDeltaTime
        {
            get { return Engine.DeltaTime; }
        }

        public static float smoothDeltaTime
        {
            get { return Engine.SmoothDeltaTime; }
        }

        public static float time
        {
            get { return (float)Engine.Now; }
        }

        public static float realtimeSinceStartup
        {
            // This equals time here, while Unity's value is wall-clock time, advancing within
            // frames too.
            get { return (float)Engine.Now; }
        }

        public static int frameCount
        {
            get { return Engine.FrameCount; }
        }
    }
}
