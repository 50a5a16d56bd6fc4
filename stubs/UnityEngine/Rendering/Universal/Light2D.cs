// Stand-in for UnityEngine.Rendering.Universal.Light2D (Unity URP 2D): keeps its colour and intensity; lights nothing.
namespace UnityEngine.Rendering.Universal
{
    public class Light2D : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;

        public float intensity { get; set; } = 1f;
    }
}
