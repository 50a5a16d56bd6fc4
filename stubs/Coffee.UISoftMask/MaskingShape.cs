// Stand-in for Coffee.UISoftMask.MaskingShape (UI Soft Mask library): a shape that adds to or cuts from its soft
// mask; keeps whether its graphic is shown and finds the graphic on its GameObject. Masks nothing.
using UnityEngine;
using UnityEngine.UI;

namespace Coffee.UISoftMask
{
    public class MaskingShape : MonoBehaviour
    {
        [SerializeField] private bool m_ShowMaskGraphic;

        private Graphic _graphic;

        /// <summary>The Graphic on this GameObject that draws the shape.</summary>
        public Graphic graphic => _graphic ? _graphic : _graphic = GetComponent<Graphic>();

        public bool showMaskGraphic
        {
            get => m_ShowMaskGraphic;
            set => m_ShowMaskGraphic = value;
        }
    }
}
