using NodeCanvas.Framework;
using UltEvents;
using UnityEngine;

namespace Combat
{
    [DisallowMultipleComponent]
    public class Health : Stat
    {
        [SerializeField] StatChangeOverTimeSettings regeneration = default;
        [SerializeField] private bool lastChance = false;

        StatChangeOverTime currentTempRegen;

        protected override void Start()
        {
            base.Start();
            StatChangeOverTime.InstantiateFor(this, regeneration);
        }

        public override void Change(int amount)
        {
            // Only hits of 2 or more damage are cut short of lethal. A 1-damage hit at 1 health
            // still kills.
            if (lastChance && amount < -1 && -amount == currentValue) // If the health is the same as the damage to be taken, and the lastChance flag is on, and it's more than 1 damage, then reduce it by 1. 
                amount++; // Remember this is a reduction of -amount, hence it doesn't decrease, it increments!
            base.Change(amount);
        }

        public void Regenerate(StatChangeOverTimeSettings regen)
        {
            // Only one temporary regen runs at a time. A new one replaces the old.
            if (currentTempRegen != null)
                currentTempRegen.Stop();
            currentTempRegen = StatChangeOverTime.InstantiateFor(this, regen);
        }
    }
}
