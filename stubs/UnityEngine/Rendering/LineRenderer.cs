// Stand-in for UnityEngine.LineRenderer and TrailRenderer (Unity engine): keep their points and colours.
using System;

namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        private Vector3[] _positions = new Vector3[2];

        public bool useWorldSpace { get; set; } = true;

        public Color startColor { get; set; } = Color.white;

        public Color endColor { get; set; } = Color.white;

        public Gradient colorGradient { get; set; } = new Gradient();

        public int positionCount
        {
            get => _positions.Length;
            set => Array.Resize(ref _positions, Math.Max(0, value));
        }

        public void SetPosition(int index, Vector3 position) => _positions[index] = position;

        public Vector3 GetPosition(int index) => _positions[index];
    }

    public class TrailRenderer : Renderer
    {
    }
}
