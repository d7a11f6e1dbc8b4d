// Stand-in for Unity's RuntimePlatform (UnityEngine.RuntimePlatform): the platforms the game checks, with Unity's values.
namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11
    }
}
