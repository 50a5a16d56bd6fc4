// Stand-in for UnityEngine.UI.Graphic and MaskableGraphic (Unity UI): a UI element that keeps its colour
// and material; drawing is not done. CrossFadeColor sets the canvas renderer's tint at once (no fade over
// time).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        private static Material s_defaultMaterial;

        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;

        private CanvasRenderer _canvasRenderer;

        /// <summary>The material used when none is set, shared by every graphic.</summary>
        public static Material defaultGraphicMaterial => s_defaultMaterial ??= new Material((Shader)null) { name = "Default UI Material" };

        public virtual Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        public virtual Material defaultMaterial => defaultGraphicMaterial;

        public virtual Material material
        {
            get => m_Material != null ? m_Material : defaultMaterial;
            set => m_Material = value;
        }

        public RectTransform rectTransform => transform as RectTransform;

        /// <summary>The renderer on this object (added on first use).</summary>
        public CanvasRenderer canvasRenderer
        {
            get
            {
                if (_canvasRenderer == null)
                {
                    _canvasRenderer = GetComponent<CanvasRenderer>();
                    if (_canvasRenderer == null)
                    {
                        _canvasRenderer = gameObject.AddComponent<CanvasRenderer>();
                    }
                }

                return _canvasRenderer;
            }
        }

        /// <summary>Sizes the rect to the graphic's natural size; the base graphic has none.</summary>
        public virtual void SetNativeSize()
        {
        }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);
        }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            if (!useRGB && !useAlpha)
            {
                return;
            }

            var current = canvasRenderer.GetColor();
            if (!useRGB)
            {
                targetColor = new Color(current.r, current.g, current.b, targetColor.a);
            }
            else if (!useAlpha)
            {
                targetColor = new Color(targetColor.r, targetColor.g, targetColor.b, current.a);
            }

            canvasRenderer.SetColor(targetColor);
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
        [SerializeField] private bool m_Maskable = true;

        public bool maskable
        {
            get => m_Maskable;
            set => m_Maskable = value;
        }
    }
}
