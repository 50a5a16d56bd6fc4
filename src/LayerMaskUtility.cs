/*
 * Extension methods that test and set layer bits in a LayerMask. A layer is in the mask exactly
 * when setting its bit leaves the mask unchanged.
 */
using UnityEngine;

    public static class LayerMaskUtility
    {
        public static bool HasLayer(this LayerMask layerMask, int layer)
        {
            // Example: mask 0b0101 and layer 2 give 0b0101 | 0b0100 = 0b0101, equal, so true.
            return layerMask == layerMask.WithLayer(layer);
        }

        public static bool IsInLayerMask(this Collider2D col, LayerMask layerMask)
        {
            return layerMask == layerMask.WithLayer(col.gameObject.layer);
        }

        public static LayerMask WithLayer(this LayerMask layerMask, int layer)
        {
            return layerMask | (1 << layer);
        }

        public static LayerMask WithLayer(this LayerMask layerMask, string layer)
        {
            return layerMask | (1 << LayerMask.NameToLayer(layer));
        }
    }
