// Stand-in for Unity's Renderer, MeshRenderer and SkinnedMeshRenderer (UnityEngine): materials, per-renderer copies, visibility.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private bool enabledValue = true;
        private Material[] slots = new Material[0];
        [NonSerialized] private HashSet<Material> ownCopies;
        [NonSerialized] internal bool visible;

        public bool enabled
        {
            get { return enabledValue; }
            set { enabledValue = value; }
        }

        /// <summary>True while an enabled camera had the renderer's position in view at the last render pass.</summary>
        public bool isVisible
        {
            get { return visible; }
        }

        public Material sharedMaterial
        {
            get { return slots.Length > 0 ? slots[0] : null; }
            set
            {
                Material[] copy = slots.Length > 0 ? (Material[])slots.Clone() : new Material[1];
                copy[0] = value;
                slots = copy;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])slots.Clone(); }
            set { slots = value != null ? (Material[])value.Clone() : new Material[0]; }
        }

        /// <summary>The first material, copied for this renderer alone on first use (as Unity's "(Instance)").</summary>
        public Material material
        {
            get { return OwnCopy(0); }
            set { sharedMaterial = value; }
        }

        /// <summary>All materials, each copied for this renderer alone on first use.</summary>
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < slots.Length; i++)
                {
                    OwnCopy(i);
                }
                return (Material[])slots.Clone();
            }
            set { sharedMaterials = value; }
        }

        // The slot array is replaced, never written in place, so a clone made by Instantiate keeps its own slots.
        private Material OwnCopy(int index)
        {
            if (index >= slots.Length || slots[index] == null)
            {
                return null;
            }
            if (ownCopies == null)
            {
                ownCopies = new HashSet<Material>();
            }
            if (!ownCopies.Contains(slots[index]))
            {
                var copy = new Material(slots[index]);
                copy.name = slots[index].name + " (Instance)";
                ownCopies.Add(copy);
                Material[] replaced = (Material[])slots.Clone();
                replaced[index] = copy;
                slots = replaced;
            }
            return slots[index];
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }
}
