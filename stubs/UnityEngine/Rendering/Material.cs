// Stand-in for UnityEngine.Material (Unity engine): keeps the shader and the property values set on it.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Property values live in one dictionary per value type, keyed by the ids from
    /// Shader.PropertyToID; setters overwrite by id, and the copy constructor and
    /// CopyPropertiesFromMaterial clear each dictionary and refill it with the source's entries.
    /// The "_Color" id backs color, and no call checks whether the shader has a property.
    /// </summary>
    public class Material : Object
    {
        private static readonly int ColorId = Shader.PropertyToID("_Color");

        private readonly Dictionary<int, float> _floats = new Dictionary<int, float>();
        private readonly Dictionary<int, int> _ints = new Dictionary<int, int>();
        private readonly Dictionary<int, Color> _colors = new Dictionary<int, Color>();
        private readonly Dictionary<int, Vector4> _vectors = new Dictionary<int, Vector4>();
        private readonly Dictionary<int, Texture> _textures = new Dictionary<int, Texture>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "Material";
        }

        /// <summary>A copy of the source: its shader and every value set on it.</summary>
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            CopyPropertiesFromMaterial(source);
        }

        public Shader shader { get; set; }

        /// <summary>The main colour "_Color"; white while nothing set it.</summary>
        public Color color
        {
            get => _colors.TryGetValue(ColorId, out Color c) ? c : Color.white;
            set => _colors[ColorId] = value;
        }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            Copy(mat._floats, _floats);
            Copy(mat._ints, _ints);
            Copy(mat._colors, _colors);
            Copy(mat._vectors, _vectors);
            Copy(mat._textures, _textures);
        }

        public void SetFloat(int nameID, float value) => _floats[nameID] = value;

        public void SetInt(int nameID, int value) => _ints[nameID] = value;

        public void SetColor(int nameID, Color value) => _colors[nameID] = value;

        public Color GetColor(int nameID) => _colors.TryGetValue(nameID, out Color v) ? v : default;

        public void SetVector(int nameID, Vector4 value) => _vectors[nameID] = value;

        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);

        public void SetTexture(int nameID, Texture value) => _textures[nameID] = value;

        private static void Copy<T>(Dictionary<int, T> from, Dictionary<int, T> to)
        {
            to.Clear();
            foreach (KeyValuePair<int, T> pair in from)
            {
                to[pair.Key] = pair.Value;
            }
        }
    }
}
