// Stand-in for UnityEngine.Material (Unity engine): keeps the shader, keywords and the property values set on it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private static readonly int ColorId = Shader.PropertyToID("_Color");

        private readonly Dictionary<int, float> _floats = new Dictionary<int, float>();
        private readonly Dictionary<int, int> _ints = new Dictionary<int, int>();
        private readonly Dictionary<int, Color> _colors = new Dictionary<int, Color>();
        private readonly Dictionary<int, Vector4> _vectors = new Dictionary<int, Vector4>();
        private readonly Dictionary<int, Texture> _textures = new Dictionary<int, Texture>();
        private readonly HashSet<string> _keywords = new HashSet<string>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "Material";
        }

        /// <summary>A copy of the source: its shader, keywords and every value set on it.</summary>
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
            _keywords.Clear();
            _keywords.UnionWith(mat._keywords);
        }

        public void EnableKeyword(string keyword) => _keywords.Add(keyword);

        public void DisableKeyword(string keyword) => _keywords.Remove(keyword);

        public bool IsKeywordEnabled(string keyword) => _keywords.Contains(keyword);

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);

        public void SetFloat(int nameID, float value) => _floats[nameID] = value;

        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));

        public float GetFloat(int nameID) => _floats.TryGetValue(nameID, out float v) ? v : 0f;

        public void SetInt(string name, int value) => SetInt(Shader.PropertyToID(name), value);

        public void SetInt(int nameID, int value) => _ints[nameID] = value;

        public int GetInt(string name) => GetInt(Shader.PropertyToID(name));

        public int GetInt(int nameID) => _ints.TryGetValue(nameID, out int v) ? v : 0;

        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);

        public void SetColor(int nameID, Color value) => _colors[nameID] = value;

        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));

        public Color GetColor(int nameID) => _colors.TryGetValue(nameID, out Color v) ? v : default;

        public void SetVector(string name, Vector4 value) => SetVector(Shader.PropertyToID(name), value);

        public void SetVector(int nameID, Vector4 value) => _vectors[nameID] = value;

        public Vector4 GetVector(string name) => GetVector(Shader.PropertyToID(name));

        public Vector4 GetVector(int nameID) => _vectors.TryGetValue(nameID, out Vector4 v) ? v : default;

        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);

        public void SetTexture(int nameID, Texture value) => _textures[nameID] = value;

        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));

        public Texture GetTexture(int nameID) => _textures.TryGetValue(nameID, out Texture v) ? v : null;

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
