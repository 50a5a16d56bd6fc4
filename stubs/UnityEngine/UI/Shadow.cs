// Stand-in for UnityEngine.UI.BaseMeshEffect, Shadow and Outline (Unity UI): effects on a graphic that keep
// their colour and distance.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class BaseMeshEffect : UIBehaviour
    {
        private Graphic _graphic;

        protected Graphic graphic => _graphic != null ? _graphic : _graphic = GetComponent<Graphic>();
    }

    public class Shadow : BaseMeshEffect
    {
        [SerializeField] private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
        [SerializeField] private Vector2 m_EffectDistance = new Vector2(1f, -1f);
        [SerializeField] private bool m_UseGraphicAlpha = true;

        public Color effectColor
        {
            get => m_EffectColor;
            set => m_EffectColor = value;
        }

        public Vector2 effectDistance
        {
            get => m_EffectDistance;
            set => m_EffectDistance = value;
        }

        public bool useGraphicAlpha
        {
            get => m_UseGraphicAlpha;
            set => m_UseGraphicAlpha = value;
        }
    }

    public class Outline : Shadow
    {
    }
}
