// Stand-in for Unity's AnimationClip (UnityEngine.AnimationClip): a named clip with a length (made by StandIn.Engine.MakeAnimationClip).
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        internal float clipLength;

        /// <summary>Seconds.</summary>
        public float length
        {
            get { return clipLength; }
        }

        /// <summary>The wrap mode new AnimationStates of the clip start with.</summary>
        public WrapMode wrapMode { get; set; }
    }

    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Clamp = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8
    }
}
