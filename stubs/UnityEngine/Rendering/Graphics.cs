// Stand-in for UnityEngine.Graphics, GL and Gizmos (Unity engine): drawing calls that draw nothing.
namespace UnityEngine
{
    public static class Graphics
    {
        /// <summary>
        /// Does nothing, unlike Unity, which renders source into dest through mat.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
        }
    }

    public static class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor, float depth = 1f)
        {
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }
}
