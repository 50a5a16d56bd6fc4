/*
 * Tracks mana as a Stat, with a regeneration effect that runs while the component is enabled.
 * Regeneration is stopped while the ArtifactManaGainIncrease artifact is active. If an
 * ArtifactInventory exists in the scene, OnEnable applies that artifact check; otherwise it starts
 * regeneration straight away. Cost checks raise UseSkillOutOfManaEvent when the current value is
 * too low, so a failed spend both returns false and raises the event in one call.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Combat
{
    public class Rage : Stat
    {
        [SerializeField] private StatChangeOverTimeSettings regeneration;
        public const int ExtraMaxManaPerCollectible = 50;
        public const int CollectiblesPerBaseMaxValue = 10;
        
        [UsedImplicitly]
        public int BaseRageCost { get; set; } = 500;
        
        StatChangeOverTime _regen;
        bool _regenEnabled;

        /// <summary>
        /// Subscribed on enable and removed on disable, so the handler is only attached while
        /// enabled. Every enable starts a new regeneration unless ArtifactManaGainIncrease is active,
        /// and every disable stops the current one.
        /// </summary>
        void OnEnable() {
            ArtifactManaGainIncrease.onEquipStatusModified += OnEquipManaGainIncrease;
            if (FindObjectOfType<ArtifactInventory>(true))
                OnEquipManaGainIncrease();
            else
                BeginRegen();
        }
        
        void OnDisable() {
            ArtifactManaGainIncrease.onEquipStatusModified -= OnEquipManaGainIncrease;
            if (_regen) {
                _regen.Stop();
            }
            _regen = null;
        }

        void OnEquipManaGainIncrease() {
            // Regeneration is allowed only while the artifact is inactive. Each state change
            // either stops the running regeneration or starts one if none is held.
            _regenEnabled = !ArtifactInventory.IsActive<ArtifactManaGainIncrease>();
            if(!_regenEnabled && _regen) {
                _regen.Stop();
            }
            if (_regenEnabled && !_regen) {
                BeginRegen();
            }
        }
        
        void BeginRegen()
        {
            _regen = StatChangeOverTime.InstantiateFor(this, regeneration);
        }
        
        [UsedImplicitly]
        public bool FulfillsManaRequirement {
            get {
                // Reading this property has a side effect: each read made with too little mana
                // raises the event again.
                if (currentValue < BaseRageCost) {
                    EventCenter.Invoke(new UseSkillOutOfManaEvent());
                    return false;
                }
                return true;
            }
        }

        [UsedImplicitly]
        public bool FulfillsManaRequirementAmount(int amount) {
            if (currentValue < amount) {
                EventCenter.Invoke(new UseSkillOutOfManaEvent());
                return false;
            }

            return true;
        }

        [UsedImplicitly]
        public bool SpendMana() {
            // && short-circuits, so Spend runs only after the cost check passes. The default cost
            // is 500.
            return FulfillsManaRequirement && Spend(BaseRageCost);
        }

        [UsedImplicitly]
        public bool SpendManaAmount(int amount) {
            return FulfillsManaRequirementAmount(amount) && Spend(amount);
        }
        
        public override bool Spend(int amount) {
            return base.Spend(amount);
        }
    }
}
