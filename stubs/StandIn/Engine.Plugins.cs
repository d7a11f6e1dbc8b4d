// Stand-in for the device side of the plug-ins: what Vuforia's camera would report about an image target.
using Vuforia;

namespace StandIn
{
    public static partial class Engine
    {
        /// <summary>
        /// The camera now sees the target with this status: if it changed, every registered handler gets
        /// OnTrackableStateChanged(previous, new) at once.
        /// </summary>
        public static void SetTrackableStatus(TrackableBehaviour trackable, TrackableBehaviour.Status status)
        {
            trackable.SetStatus(status);
        }
    }
}
