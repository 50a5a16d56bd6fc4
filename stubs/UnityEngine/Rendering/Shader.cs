// Stand-in for UnityEngine.Shader (Unity engine): stable property ids per name.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> PropertyIds = new Dictionary<string, int>();

        public bool isSupported => true;

        /// <summary>The same name always gives the same id; ids count up from 1 in order of first use.</summary>
        public static int PropertyToID(string name)
        {
            name ??= string.Empty;
            lock (PropertyIds)
            {
                if (!PropertyIds.TryGetValue(name, out int id))
                {
                    id = PropertyIds.Count + 1;
                    PropertyIds[name] = id;
                }
                return id;
            }
        }
    }
}
