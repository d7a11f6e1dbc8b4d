// Stand-in for the device under Unity (StandIn host API): touches, mouse, keys, gyroscope, screen, platform, sensors, randomness.
using UnityEngine;

namespace StandIn
{
    public static partial class Engine
    {
        /// <summary>Read by Application.platform; set with SetPlatform, back to Android on Reset.</summary>
        internal static RuntimePlatform Platform = RuntimePlatform.Android;

        /// <summary>Read by Application.isEditor; set with SetPlatform, back to false on Reset.</summary>
        internal static bool IsEditor = false;

        private static bool platformResetHooked;

        /// <summary>A finger touches the screen: TouchPhase.Began in the next frame (pixels, origin bottom-left).</summary>
        public static void TouchDown(int id, Vector2 position)
        {
            Input.Queue(Input.Kind.TouchDown, id, position);
        }

        /// <summary>The finger moves: TouchPhase.Moved in the next frame it is not beginning or ending.</summary>
        public static void TouchMove(int id, Vector2 position)
        {
            Input.Queue(Input.Kind.TouchMove, id, position);
        }

        /// <summary>The finger lifts: TouchPhase.Ended for one frame, then the touch is gone.</summary>
        public static void TouchUp(int id, Vector2 position)
        {
            Input.Queue(Input.Kind.TouchUp, id, position);
        }

        /// <summary>A mouse button goes down at the position: GetMouseButtonDown in the next frame, held until MouseUp.</summary>
        public static void MouseDown(Vector2 position, int button = 0)
        {
            Input.Queue(Input.Kind.MouseDown, button, position);
        }

        /// <summary>A mouse button goes up at the position: GetMouseButtonUp in the frame it applies.</summary>
        public static void MouseUp(Vector2 position, int button = 0)
        {
            Input.Queue(Input.Kind.MouseUp, button, position);
        }

        /// <summary>A key is pressed: GetKeyDown is true for the next frame only.</summary>
        public static void PressKey(KeyCode key)
        {
            Input.Queue(Input.Kind.Key, 0, Vector2.zero, key);
        }

        /// <summary>The device attitude reported by Input.gyro.attitude (once the game enables the gyro and it is supported).</summary>
        public static void SetGyroAttitude(Quaternion attitude)
        {
            Input.gyro.hostAttitude = attitude;
        }

        /// <summary>Screen size in pixels and dots per inch (default 1920 x 1080 at 400 dpi).</summary>
        public static void SetScreen(int width, int height, float dpi)
        {
            Screen.Set(width, height, dpi);
        }

        /// <summary>The platform Application.platform reports and whether Application.isEditor is true (default Android, false).</summary>
        public static void SetPlatform(RuntimePlatform platform, bool isEditor)
        {
            if (!platformResetHooked)
            {
                platformResetHooked = true;
                Resetting += () =>
                {
                    Platform = RuntimePlatform.Android;
                    IsEditor = false;
                };
            }
            Platform = platform;
            IsEditor = isEditor;
        }

        /// <summary>Sensor support SystemInfo reports (default: neither).</summary>
        public static void SetSensors(bool gyroscope, bool accelerometer)
        {
            SystemInfo.Set(gyroscope, accelerometer);
        }

        /// <summary>Seeds UnityEngine.Random (Reset seeds it with 0).</summary>
        public static void SeedRandom(int seed)
        {
            UnityEngine.Random.Seed(seed);
        }

        /// <summary>An animation clip of the given length in seconds, as an imported clip asset.</summary>
        public static AnimationClip MakeAnimationClip(string name, float length, WrapMode wrapMode = WrapMode.Default)
        {
            var clip = new AnimationClip();
            clip.name = name;
            clip.clipLength = length;
            clip.wrapMode = wrapMode;
            return clip;
        }
    }
}
