// Stand-in driver (no Unity API): a blank sprite asset, which the host sets where a scene names art the project
// doesn't have (icons, pictures).
namespace StandIn
{
    public static partial class Engine
    {
        /// <summary>A sprite with an empty texture area, named as its asset would be.</summary>
        public static UnityEngine.Sprite BlankSprite(string name)
        {
            var sprite = (UnityEngine.Sprite)System.Activator.CreateInstance(typeof(UnityEngine.Sprite), true);
            sprite.name = name;
            return sprite;
        }
    }
}
