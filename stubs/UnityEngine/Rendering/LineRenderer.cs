// Stand-in for UnityEngine.LineRenderer and TrailRenderer (Unity engine): keep their points and colours.
namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        private Vector3[] _positions = new Vector3[2];

        public bool useWorldSpace { get; set; } = true;

        public Color startColor { get; set; } = Color.white;

        public Color endColor { get; set; } = Color.white;

        public Gradient colorGradient { get; set; } = new Gradient();

        public void SetPosition(int index, Vector3 position) => _positions[index] = position;
    }

    public class TrailRenderer : Renderer
    {
    }
}
