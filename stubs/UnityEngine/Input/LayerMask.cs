// Stand-in for Unity's LayerMask (UnityEngine.LayerMask): the project's layer names and a bit mask convertible to int.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        // Unity's built-in layers plus the project's own (its tag manager is not part of the scripts).
        private static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            { "Default", 0 },
            { "TransparentFX", 1 },
            { "Ignore Raycast", 2 },
            { "Water", 4 },
            { "UI", 5 },
            { "NavigationNode", 8 },
            { "Animals", 9 }
        };

        private int mask;

        public static implicit operator int(LayerMask mask)
        {
            return mask.mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            return new LayerMask { mask = intVal };
        }

        /// <summary>The layer index of the name, or -1 for a name the project does not define.</summary>
        public static int NameToLayer(string layerName)
        {
            int layer;
            return layerName != null && layers.TryGetValue(layerName, out layer) ? layer : -1;
        }
    }
}
