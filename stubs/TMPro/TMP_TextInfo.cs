// Stand-in for TMPro.TMP_TextInfo, TMP_CharacterInfo and TMP_MeshInfo (TextMesh Pro): the laid-out text
// that TMP_Text fills from its string: one character info per character (rich-text tags left out), and for
// each visible one a quad of 4 vertices (bottom-left, top-left, top-right, bottom-right) with colours in
// mesh 0.
using UnityEngine;

namespace TMPro
{
    public struct TMP_CharacterInfo
    {
        public char character;
        public int index;
        public bool isVisible;
        public int lineNumber;
        public int materialReferenceIndex;
        public int vertexIndex;
    }

    public struct TMP_MeshInfo
    {
        public int vertexCount;
        public Vector3[] vertices;
        public Color32[] colors32;
    }

    public class TMP_TextInfo
    {
        public TMP_Text textComponent;
        public int characterCount;
        public int lineCount;
        public int materialCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public TMP_MeshInfo[] meshInfo = { new TMP_MeshInfo { vertices = new Vector3[0], colors32 = new Color32[0] } };

        public TMP_TextInfo()
        {
        }

        public TMP_TextInfo(TMP_Text textComponent)
        {
            this.textComponent = textComponent;
        }

        /// <summary>A copy of the meshes' vertex data (vertices and colours), for effects that need the originals.</summary>
        public TMP_MeshInfo[] CopyMeshInfoVertexData()
        {
            var copy = new TMP_MeshInfo[meshInfo.Length];
            for (int i = 0; i < meshInfo.Length; i++)
            {
                copy[i] = new TMP_MeshInfo
                {
                    vertexCount = meshInfo[i].vertexCount,
                    vertices = (Vector3[])meshInfo[i].vertices?.Clone(),
                    colors32 = (Color32[])meshInfo[i].colors32?.Clone()
                };
            }

            return copy;
        }
    }
}
