/*
 * Exposes an IsDone flag that only the class can set, plus Do, Say and a callback-taking Load.
 */
using System;

namespace Conventions.Demo
{
    public class Bar
    {
        public bool IsDone { get; private set; }

        public void Do()
        {
        }

        public void Say()
        {
        }

        public void Load(Action callback)
        {
        }
    }
}
