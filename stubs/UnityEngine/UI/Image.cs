// Stand-in for UnityEngine.UI.Image (Unity UI): keeps its sprite, type and fill settings; SetNativeSize
// sizes the rect to the sprite (100 canvas units per world unit).
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple,
            Sliced,
            Tiled,
            Filled
        }

        public enum FillMethod
        {
            Horizontal,
            Vertical,
            Radial90,
            Radial180,
            Radial360
        }

        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Type m_Type = Type.Simple;
        [SerializeField] private bool m_PreserveAspect;
        [SerializeField] private FillMethod m_FillMethod = FillMethod.Radial360;
        [SerializeField] private float m_FillAmount = 1f;
        [SerializeField] private float m_PixelsPerUnitMultiplier = 1f;

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }

        public Type type
        {
            get => m_Type;
            set => m_Type = value;
        }

        public bool preserveAspect
        {
            get => m_PreserveAspect;
            set => m_PreserveAspect = value;
        }

        public FillMethod fillMethod
        {
            get => m_FillMethod;
            set => m_FillMethod = value;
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
