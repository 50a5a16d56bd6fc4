// Stand-in for UnityEngine.Renderer (Unity engine): holds enabled state, materials and sorting; draws nothing.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private static readonly Dictionary<string, int> SortingLayerIds = new Dictionary<string, int> { { "Default", 0 } };
        private static readonly Dictionary<int, string> SortingLayerNames = new Dictionary<int, string> { { 0, "Default" } };

        // Kept outside the renderer's fields so that a cloned renderer makes its own copy again.
        private static readonly ConditionalWeakTable<Renderer, Material> OwnMaterials = new ConditionalWeakTable<Renderer, Material>();

        private Material _sharedMaterial;

        public bool enabled { get; set; } = true;

        public int sortingOrder { get; set; }

        public int sortingLayerID { get; set; }

        public string sortingLayerName
        {
            get => SortingLayerNames.TryGetValue(sortingLayerID, out string name) ? name : "Default";
            set => sortingLayerID = SortingLayerId(value);
        }

        /// <summary>The material shared with other renderers; setting it drops this renderer's own copy.</summary>
        public Material sharedMaterial
        {
            get => _sharedMaterial;
            set
            {
                _sharedMaterial = value;
                OwnMaterials.Remove(this);
            }
        }

        /// <summary>This renderer's own material: a copy of the shared one made on first read, kept after.</summary>
        public Material material
        {
            get
            {
                if (!OwnMaterials.TryGetValue(this, out Material own) || !ReferenceEquals(own, _sharedMaterial))
                {
                    own = _sharedMaterial != null ? new Material(_sharedMaterial) : new Material((Shader)null);
                    _sharedMaterial = own;
                    OwnMaterials.AddOrUpdate(this, own);
                }
                return own;
            }
            set
            {
                _sharedMaterial = value;
                OwnMaterials.AddOrUpdate(this, value);
            }
        }

        /// <summary>World bounds; a renderer without a shape of its own is a point at its position.</summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        public virtual Bounds localBounds => new Bounds(Vector3.zero, Vector3.zero);

        private static int SortingLayerId(string name)
        {
            name ??= "Default";
            if (!SortingLayerIds.TryGetValue(name, out int id))
            {
                id = SortingLayerIds.Count;
                SortingLayerIds[name] = id;
                SortingLayerNames[id] = name;
            }
            return id;
        }
    }
}
