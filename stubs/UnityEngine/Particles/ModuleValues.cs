// Part of the stand-in for UnityEngine.ParticleSystem (Unity engine): the values set on one module, kept on the
// system so that every copy of the module struct reads and writes the same values.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal sealed class ModuleValues
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        /// <summary>The value set for the calling property, else <paramref name="fallback"/> (Unity's default).</summary>
        public T Get<T>(T fallback, [CallerMemberName] string name = null)
        {
            return _values.TryGetValue(name, out object value) ? (T)value : fallback;
        }

        public void Set<T>(T value, [CallerMemberName] string name = null)
        {
            _values[name] = value;
        }
    }
}
