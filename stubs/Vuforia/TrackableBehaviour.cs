// Stand-in for Vuforia's trackables (Vuforia): TrackableBehaviour with its Status and event handlers, and
// ImageTargetBehaviour. No tracking: the host reports the status (Engine.SetTrackableStatus).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    public interface ITrackableEventHandler
    {
        void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
    }

    public abstract class TrackableBehaviour : MonoBehaviour
    {
        public enum Status
        {
            NO_POSE,
            DETECTED,
            TRACKED,
            EXTENDED_TRACKED
        }

        [NonSerialized]
        private List<ITrackableEventHandler> handlers;

        [NonSerialized]
        private Status status = Status.NO_POSE;

        public void RegisterTrackableEventHandler(ITrackableEventHandler trackableEventHandler)
        {
            if (handlers == null)
            {
                handlers = new List<ITrackableEventHandler>();
            }
            handlers.Add(trackableEventHandler);
        }

        /// <summary>The device side: the camera now sees the target so; tells the handlers if that changed.</summary>
        internal void SetStatus(Status newStatus)
        {
            Status previous = status;
            if (previous == newStatus)
            {
                return;
            }
            status = newStatus;
            if (handlers == null)
            {
                return;
            }
            foreach (ITrackableEventHandler handler in handlers.ToArray())
            {
                handler.OnTrackableStateChanged(previous, newStatus);
            }
        }
    }

    public class ImageTargetBehaviour : TrackableBehaviour
    {
    }
}
