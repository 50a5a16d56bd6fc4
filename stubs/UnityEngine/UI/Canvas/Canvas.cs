// Stand-in for UnityEngine.Canvas and RenderMode (Unity UI): the root of a UI tree; keeps its render mode,
// sorting order, camera and scale. ForceUpdateCanvases lays out the active layout groups.
namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        [SerializeField] private RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
        [SerializeField] private int m_SortingOrder;
        [SerializeField] private Camera m_Camera;
        [SerializeField] private float m_ScaleFactor = 1f;

        public RenderMode renderMode
        {
            get => m_RenderMode;
            set => m_RenderMode = value;
        }

        public int sortingOrder
        {
            get => m_SortingOrder;
            set => m_SortingOrder = value;
        }

        public Camera worldCamera
        {
            get => m_Camera;
            set => m_Camera = value;
        }

        public float scaleFactor
        {
            get => m_ScaleFactor;
            set => m_ScaleFactor = value;
        }

        public static void ForceUpdateCanvases()
        {
            UI.LayoutGroup.Rebuild(null);
        }
    }
}
