// Stand-in for UnityEngine.InputSystem.InputBinding (Input System package): a binding of an action to a
// control path, with its override; a composite (e.g. "2DVector") is followed by its parts.
using System;

namespace UnityEngine.InputSystem
{
    [Serializable]
    public struct InputBinding
    {
        [Flags]
        public enum DisplayStringOptions
        {
            IgnoreBindingOverrides = 1 << 3,
        }

        public InputBinding(string path, string action = null, string groups = null)
        {
            this = default;
            this.path = path;
            this.action = action;
            this.groups = groups;
        }

        public Guid id { get; set; }

        /// <summary>A composite's name ("WASD"), or a part's name ("up", "negative", ...).</summary>
        public string name { get; set; }

        public string path { get; set; }

        /// <summary>Null when not overridden.</summary>
        public string overridePath { get; set; }

        public string effectivePath => overridePath ?? path;

        public string groups { get; set; }

        /// <summary>The name of the action the binding belongs to.</summary>
        public string action { get; set; }

        public bool isComposite { get; set; }

        public bool isPartOfComposite { get; set; }

        public bool hasOverrides => overridePath != null;

        public override string ToString() => $"{action}:{effectivePath}";
    }
}
