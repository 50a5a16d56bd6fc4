// Stand-in for the track attributes of the Unity Timeline package (UnityEngine.Timeline): the track's colour in
// the editor and the clip types it holds, kept as given.
namespace UnityEngine.Timeline
{
    [System.AttributeUsage(System.AttributeTargets.Class)]
    public class TrackColorAttribute : System.Attribute
    {
        public TrackColorAttribute(float r, float g, float b)
        {
            color = new Color(r, g, b);
        }

        public Color color { get; }
    }

    [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true)]
    public class TrackClipTypeAttribute : System.Attribute
    {
        public readonly System.Type inspectedType;
        public readonly bool allowAutoCreate;

        public TrackClipTypeAttribute(System.Type clipClass, bool allowAutoCreate = true)
        {
            inspectedType = clipClass;
            this.allowAutoCreate = allowAutoCreate;
        }
    }
}
