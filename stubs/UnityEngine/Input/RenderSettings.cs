// Stand-in for Unity's RenderSettings and QualitySettings (UnityEngine): scene fog and quality values, kept for reading back.
using StandIn;

namespace UnityEngine
{
    public sealed class RenderSettings
    {
        static RenderSettings()
        {
            Engine.Resetting += Clear;
            Clear();
        }

        public static bool fog { get; set; }

        public static Color fogColor { get; set; }

        public static float fogStartDistance { get; set; }

        public static float fogEndDistance { get; set; }

        private static void Clear()
        {
            fog = false;
            fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
            fogStartDistance = 0f;
            fogEndDistance = 300f;
        }
    }

    public sealed class QualitySettings
    {
        static QualitySettings()
        {
            Engine.Resetting += () => antiAliasing = 0;
        }

        public static int antiAliasing { get; set; }
    }
}
