// Stand-in for UnityEngine.Canvas (Unity UI): the root of a UI tree. ForceUpdateCanvases lays out the active
// layout groups.
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public static void ForceUpdateCanvases()
        {
            UI.LayoutGroup.Rebuild(null);
        }
    }
}
