// Stand-in for UnityEngine.U2D.SpriteShapeRenderer (Unity 2D SpriteShape package): keeps its colour.
namespace UnityEngine.U2D
{
    public class SpriteShapeRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }
}
