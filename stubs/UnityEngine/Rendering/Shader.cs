// Stand-in for UnityEngine.Shader (Unity engine): stable property ids per name, shaders found by name.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> PropertyIds = new Dictionary<string, int>();
        private static readonly Dictionary<string, Shader> ShadersByName = new Dictionary<string, Shader>();

        private Shader(string shaderName)
        {
            name = shaderName;
        }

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

        /// <summary>Every name finds a shader; the same name finds the same one.</summary>
        public static Shader Find(string name)
        {
            if (name == null)
            {
                return null;
            }
            if (!ShadersByName.TryGetValue(name, out Shader shader) || shader == null)
            {
                shader = new Shader(name);
                ShadersByName[name] = shader;
            }
            return shader;
        }
    }
}
