// Stand-in for UnityEngine.CanvasRenderer (Unity UI): keeps the tint that a graphic's cross-fade sets.
namespace UnityEngine
{
    public sealed class CanvasRenderer : Component
    {
        private Color _color = Color.white;

        public Color GetColor()
        {
            return _color;
        }

        public void SetColor(Color color)
        {
            _color = color;
        }
    }
}
