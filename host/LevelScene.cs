// The first level, built from code as its scene file would be.
using UnityEngine;

namespace Host
{
    public static class LevelScene
    {
        public static void Build()
        {
            new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
        }
    }
}
