// Stand-in for Unity's Screen (UnityEngine.Screen): size and dpi of the stand-in device, set by the host.
using StandIn;

namespace UnityEngine
{
    public sealed class Screen
    {
        private static int widthValue;
        private static int heightValue;
        private static float dpiValue;

        static Screen()
        {
            // Unlike Unity, which reads the real display, these fixed values return on each reset.
            Engine.Resetting += () => Set(1920, 1080, 400f);
            Set(1920, 1080, 400f);
        }

        public static int width
        {
            get { return widthValue; }
        }

        public static int height
        {
            get { return heightValue; }
        }

        public static float dpi
        {
            get { return dpiValue; }
        }

        internal static void Set(int width, int height, float dpi)
        {
            widthValue = width;
            heightValue = height;
            dpiValue = dpi;
        }
    }
}
