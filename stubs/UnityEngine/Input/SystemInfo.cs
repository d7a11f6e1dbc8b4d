// Stand-in for Unity's SystemInfo (UnityEngine.SystemInfo): sensor support of the stand-in device, set by the host.
using StandIn;

namespace UnityEngine
{
    public sealed class SystemInfo
    {
        private static bool gyroscope;
        private static bool accelerometer;

        static SystemInfo()
        {
            Engine.Resetting += () => Set(false, false);
        }

        public static bool supportsGyroscope
        {
            get { return gyroscope; }
        }

        public static bool supportsAccelerometer
        {
            get { return accelerometer; }
        }

        internal static void Set(bool hasGyroscope, bool hasAccelerometer)
        {
            gyroscope = hasGyroscope;
            accelerometer = hasAccelerometer;
        }
    }
}
