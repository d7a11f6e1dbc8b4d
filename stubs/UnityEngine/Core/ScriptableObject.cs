// Stand-in for Unity's ScriptableObject: data assets created with serialization defaults.
using System;
using StandIn;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Engine.ApplySerializationDefaults(so);
            Engine.TrackAsset(so);
            Engine.CallAwake(so);
            return so;
        }
    }
}
