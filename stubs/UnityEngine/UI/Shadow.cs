// Stand-in for UnityEngine.UI.BaseMeshEffect, Shadow and Outline (Unity UI): effects on a graphic that keep
// their colour.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class BaseMeshEffect : UIBehaviour
    {
    }

    public class Shadow : BaseMeshEffect
    {
        [SerializeField] private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);

        public Color effectColor
        {
            get => m_EffectColor;
            set => m_EffectColor = value;
        }
    }

    public class Outline : Shadow
    {
    }
}
