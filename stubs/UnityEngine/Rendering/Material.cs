// Stand-in for Unity's Material and Shader (UnityEngine): named shader properties kept for reading back; no drawing.
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public class Material : Object
    {
        // Unity keeps ints as floats and colors as vectors, so each pair shares one store.
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        /// <summary>A copy of the source's shader, name and property values.</summary>
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            floats = new Dictionary<string, float>(source.floats);
            vectors = new Dictionary<string, Vector4>(source.vectors);
            textures = new Dictionary<string, Texture>(source.textures);
        }

        public Shader shader { get; set; }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        public float GetFloat(string name)
        {
            float value;
            return floats.TryGetValue(name, out value) ? value : 0f;
        }

        public void SetInt(string name, int value)
        {
            floats[name] = value;
        }

        public int GetInt(string name)
        {
            return (int)GetFloat(name);
        }

        public void SetColor(string name, Color value)
        {
            vectors[name] = value;
        }

        public Color GetColor(string name)
        {
            return GetVector(name);
        }

        public void SetVector(string name, Vector4 value)
        {
            vectors[name] = value;
        }

        public Vector4 GetVector(string name)
        {
            Vector4 value;
            return vectors.TryGetValue(name, out value) ? value : Vector4.zero;
        }

        public void SetTexture(string name, Texture value)
        {
            textures[name] = value;
        }

        public Texture GetTexture(string name)
        {
            Texture value;
            return textures.TryGetValue(name, out value) ? value : null;
        }
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        static Shader()
        {
            Engine.Resetting += found.Clear;
        }

        private Shader()
        {
        }

        /// <summary>The shader of that name (one object per name).</summary>
        public static Shader Find(string name)
        {
            Shader shader;
            // Unlike Unity, whose Shader.Find returns null for a name it cannot find, this stub
            // makes and keeps a shader for any name it is given.
            if (!found.TryGetValue(name, out shader) || shader == null)
            {
                shader = new Shader();
                shader.name = name;
                found[name] = shader;
            }
            return shader;
        }
    }
}
