// Stand-in for TMPro.TMP_FontAsset (TextMesh Pro): a font asset with its list of fallback fonts.
using System.Collections.Generic;
using UnityEngine;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject
    {
        public List<TMP_FontAsset> fallbackFontAssetTable = new List<TMP_FontAsset>();
    }
}
