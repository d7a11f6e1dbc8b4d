// Stand-in for Unity's events (UnityEngine.Events): UnityAction delegates and UnityEvents with runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        // Runtime listeners are not serialized, so a clone made by Instantiate starts without them, as in Unity.
        [NonSerialized] private List<Delegate> listeners;

        protected void AddCall(Delegate call)
        {
            if (call == null)
            {
                return;
            }
            if (listeners == null)
            {
                listeners = new List<Delegate>();
            }
            listeners.Add(call);
        }

        /// <summary>Removes every registration of the same method on the same target.</summary>
        protected void RemoveCall(Delegate call)
        {
            if (listeners != null && call != null)
            {
                listeners.RemoveAll(d => d.Equals(call));
            }
        }

        /// <summary>
        /// The listeners at the moment of the call: one added or removed during an Invoke only
        /// counts from the next Invoke. A listener whose target is a destroyed Object is skipped.
        /// </summary>
        protected IEnumerable<Delegate> Calls()
        {
            if (listeners == null)
            {
                yield break;
            }
            foreach (Delegate call in listeners.ToArray())
            {
                Object target = call.Target as Object;
                if (!ReferenceEquals(target, null) && target == null)
                {
                    continue;
                }
                yield return call;
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction call)
        {
            RemoveCall(call);
        }

        public void Invoke()
        {
            foreach (Delegate call in Calls())
            {
                ((UnityAction)call)();
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            RemoveCall(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in Calls())
            {
                ((UnityAction<T0>)call)(arg0);
            }
        }
    }
}
