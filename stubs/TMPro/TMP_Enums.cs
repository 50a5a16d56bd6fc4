// Stand-in for TMPro.TextAlignmentOptions, FontStyles and TMP_VertexDataUpdateFlags (TextMesh Pro).
using System;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft,
        Center
    }

    [Flags]
    public enum FontStyles
    {
        Normal = 0,
        SmallCaps = 32
    }

    [Flags]
    public enum TMP_VertexDataUpdateFlags
    {
        Vertices = 1,
        Colors32 = 16
    }
}
