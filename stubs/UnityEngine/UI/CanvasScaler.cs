// Stand-in for UnityEngine.UI.CanvasScaler (Unity UI): keeps its reference resolution and width/height match.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        [SerializeField] private Vector2 m_ReferenceResolution = new Vector2(800f, 600f);
        [SerializeField] private float m_MatchWidthOrHeight;

        public Vector2 referenceResolution
        {
            get => m_ReferenceResolution;
            set => m_ReferenceResolution = value;
        }

        /// <summary>0 matches the width, 1 the height.</summary>
        public float matchWidthOrHeight
        {
            get => m_MatchWidthOrHeight;
            set => m_MatchWidthOrHeight = Mathf.Clamp01(value);
        }
    }
}
