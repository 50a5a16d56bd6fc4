// Stand-in for UnityEngine.Texture and RenderTexture (Unity engine): no sizes, no pixels.
namespace UnityEngine
{
    public class Texture : Object
    {
        protected Texture()
        {
        }
    }

    public class RenderTexture : Texture
    {
    }
}
