// Stand-in for Vuforia's AR camera component (Vuforia): no camera; the host poses its transform and
// UpdateEvent is raised every frame in Update, after that pose.
using System;
using UnityEngine;

namespace Vuforia
{
    public class VuforiaBehaviour : MonoBehaviour
    {
        [field: NonSerialized]
        public event Action UpdateEvent;

        private void Update()
        {
            if (UpdateEvent != null)
            {
                UpdateEvent();
            }
        }
    }
}
