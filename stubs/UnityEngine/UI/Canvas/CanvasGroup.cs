// Stand-in for UnityEngine.CanvasGroup (Unity UI): alpha and the interactable and raycast flags of a UI
// subtree; Selectable.IsInteractable reads the interactable flag of the groups above it.
namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_BlocksRaycasts = true;
        [SerializeField] private bool m_IgnoreParentGroups;

        /// <summary>Multiplies the alpha of everything under the group; clamped to 0..1.</summary>
        public float alpha
        {
            get => m_Alpha;
            set => m_Alpha = Mathf.Clamp01(value);
        }

        public bool interactable
        {
            get => m_Interactable;
            set => m_Interactable = value;
        }

        public bool blocksRaycasts
        {
            get => m_BlocksRaycasts;
            set => m_BlocksRaycasts = value;
        }

        public bool ignoreParentGroups
        {
            get => m_IgnoreParentGroups;
            set => m_IgnoreParentGroups = value;
        }
    }
}
