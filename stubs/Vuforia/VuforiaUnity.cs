// Stand-in for Vuforia's VuforiaUnity (Vuforia): the initialization error codes.
namespace Vuforia
{
    public static class VuforiaUnity
    {
        public enum InitError
        {
            INIT_ERROR = -1,
            INIT_DEVICE_NOT_SUPPORTED = -2,
            INIT_NO_CAMERA_ACCESS = -3
        }
    }
}
