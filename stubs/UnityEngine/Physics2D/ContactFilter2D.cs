// Stand-in for UnityEngine.ContactFilter2D (Unity engine): which colliders a query keeps (layer mask, triggers).
namespace UnityEngine
{
    public struct ContactFilter2D
    {
        /// <summary>When false, trigger colliders are left out of the results.</summary>
        public bool useTriggers;

        public bool useLayerMask;

        public LayerMask layerMask;

        public void SetLayerMask(LayerMask mask)
        {
            layerMask = mask;
            useLayerMask = true;
        }

        public bool IsFilteringTrigger(Collider2D collider) => !useTriggers && collider.isTrigger;

        public bool IsFilteringLayerMask(GameObject obj) => useLayerMask && (layerMask.value & (1 << obj.layer)) == 0;
    }
}
