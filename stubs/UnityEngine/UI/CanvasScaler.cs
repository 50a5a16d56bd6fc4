// Stand-in for UnityEngine.UI.CanvasScaler (Unity UI): keeps its width/height match.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        [SerializeField] private float m_MatchWidthOrHeight;

        /// <summary>0 matches the width, 1 the height.</summary>
        public float matchWidthOrHeight
        {
            get => m_MatchWidthOrHeight;
            set => m_MatchWidthOrHeight = Mathf.Clamp01(value);
        }
    }
}
