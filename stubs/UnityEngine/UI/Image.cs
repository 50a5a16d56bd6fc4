// Stand-in for UnityEngine.UI.Image (Unity UI): keeps its sprite and fill amount; SetNativeSize
// sizes the rect to the sprite (100 canvas units per world unit).
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;
        [SerializeField] private float m_PixelsPerUnitMultiplier = 1f;

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }

        /// <summary>The filled part, clamped to 0..1.</summary>
        public float fillAmount
        {
            get => m_FillAmount;
            set => m_FillAmount = Mathf.Clamp01(value);
        }

        public float pixelsPerUnitMultiplier
        {
            get => m_PixelsPerUnitMultiplier;
            set => m_PixelsPerUnitMultiplier = Mathf.Max(0.01f, value);
        }

        /// <summary>Sets the rect's size to the sprite's size in pixels at 100 pixels per unit.</summary>
        public override void SetNativeSize()
        {
            var s = m_Sprite;
            var rt = rectTransform;
            if (s == null || rt == null)
            {
                return;
            }

            rt.sizeDelta = s.rect.size * (100f / s.pixelsPerUnit);
        }
    }
}
