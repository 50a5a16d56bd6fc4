/*
 * Poise regenerates continuously; when it is depleted, OnDepleted refills it at once and starts an
 * extra regeneration on top of the base one.
 */
using UnityEngine;

namespace Combat
{
    [DisallowMultipleComponent]
    public class Poise : Stat
    {
        [SerializeField] private StatChangeOverTimeSettings baseRegen = default;
        [SerializeField] private StatChangeOverTimeSettings extraRegenOnStun = default;

        /// <summary>
        /// Change clamps at MaxValue, so adding 1000 fills any maximum up to 1000.
        /// </summary>
        private const int instantGainOnStun = 1000;   // should be more than max poise

        protected override void Start()
        {
            base.Start();
            Depleted += OnDepleted;
            baseRegen.InstantiateFor(this);
            if (maxValue <= 0)
            {
                Debug.LogError("Make sure max Poise is at least 1!", gameObject);
                maxValue = 1;
            }
        }

        private void OnDepleted()
        {
            Restore(instantGainOnStun);
            extraRegenOnStun.InstantiateFor(this);
        }
    }
}
