// Stand-in for Post Processing v1's effect models (UnityEngine.PostProcessing): bloom and vignette values
// (serializable, so Instantiate of a profile copies them); nothing is drawn.
using System;

namespace UnityEngine.PostProcessing
{
    [Serializable]
    public abstract class PostProcessingModel
    {
        [SerializeField]
        private bool m_Enabled;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }
    }

    [Serializable]
    public class BloomModel : PostProcessingModel
    {
        [Serializable]
        public struct BloomSettings
        {
            public float intensity;
            public float threshold;
            public float softKnee;
            public float radius;
        }

        [Serializable]
        public struct Settings
        {
            public BloomSettings bloom;
        }

        [SerializeField]
        private Settings m_Settings = new Settings
        {
            bloom = new BloomSettings { intensity = 0.5f, threshold = 1.1f, softKnee = 0.5f, radius = 4f }
        };

        public Settings settings
        {
            get { return m_Settings; }
            set { m_Settings = value; }
        }
    }

    [Serializable]
    public class VignetteModel : PostProcessingModel
    {
        [Serializable]
        public struct Settings
        {
            /// <summary>
            /// Only intensity is held here; the library's vignette settings also carry mode, color,
            /// center, smoothness and roundness, among others.
            /// </summary>
            public float intensity;
        }

        [SerializeField]
        private Settings m_Settings = new Settings { intensity = 0.45f };

        public Settings settings
        {
            get { return m_Settings; }
            set { m_Settings = value; }
        }
    }
}
