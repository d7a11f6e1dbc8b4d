// Stand-in for Unity's immediate-mode GUI (UnityEngine.GUI): nothing is drawn or clicked; state the game reads back is kept.
using StandIn;

namespace UnityEngine
{
    public class GUI
    {
        static GUI()
        {
            Engine.Resetting += () =>
            {
                enabled = true;
                matrix = Matrix4x4.identity;
            };
        }

        public static bool enabled { get; set; } = true;

        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        /// <summary>Never clicked in the stand-in.</summary>
        public static bool Button(Rect position, string text)
        {
            return false;
        }

        /// <summary>Returns the value unchanged: never clicked in the stand-in.</summary>
        public static bool Toggle(Rect position, bool value, string text)
        {
            return value;
        }

        public static void Label(Rect position, string text)
        {
        }
    }
}
