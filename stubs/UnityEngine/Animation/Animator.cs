// Stand-in for Unity's Animator (UnityEngine.Animator): parameters kept and readable; no state machine runs.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private float speedValue = 1f;
        [NonSerialized] private Dictionary<string, int> integers;
        [NonSerialized] private Dictionary<string, bool> bools;

        public float speed
        {
            get { return speedValue; }
            set { speedValue = value; }
        }

        /// <summary>
        /// Any name is stored. Unity sets only parameters its controller defines and warns on any
        /// other name.
        /// </summary>
        public void SetInteger(string name, int value)
        {
            (integers ?? (integers = new Dictionary<string, int>()))[name] = value;
        }

        public void SetBool(string name, bool value)
        {
            (bools ?? (bools = new Dictionary<string, bool>()))[name] = value;
        }

        public bool GetBool(string name)
        {
            bool value;
            return bools != null && bools.TryGetValue(name, out value) && value;
        }
    }
}
