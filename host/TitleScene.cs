// The title scene, built from code as its scene file would be.
using UnityEngine;
using UnityEngine.EventSystems;

namespace Host
{
    public static class TitleScene
    {
        public static void Build()
        {
            new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
            new GameObject("EventSystem", typeof(EventSystem));
        }
    }
}
