/*
 * Counts deaths among the combatants that are direct children of this object and fires a
 * completion event once all of them have died. Separately, each frame it watches one chosen
 * combatant's health fraction and fires each of two events once, when that fraction first drops to
 * or below its threshold.
 */
using UltEvents;
using UnityEngine;

namespace Combat
{
    public class MonsterKillTracker: MonoBehaviour
    {
        [SerializeField] private Combatant customCombatant;
        [SerializeField] private UltEvent onComplete;
        [SerializeField] private UltEvent onCustomHp1Reached;
        [SerializeField] private UltEvent onCustomHp2Reached;
        public float customHpFraction1;
        public float customHpFraction2;
        [ReadOnly] public int deadCount;

        private int _totalMonsters;

        private bool _reached1;
        private bool _reached2;
        
        void Start()
        {
            // Only direct children with a Combatant component are counted; other children are
            // skipped.
            for (var i = 0; i < transform.childCount; i++)
            {
                var c = transform.GetChild(i).GetComponent<Combatant>();
                
                if(!c) continue;

                _totalMonsters++;

                // Each death adds one and rechecks, so the completion event fires on the death
                // that reaches the total.
                c.onDeath.DynamicCalls += hit =>
                {
                    deadCount++;
                    CheckComplete();
                };
            }
        }

        void Update()
        {
            if (customCombatant)
            {
                // The flags make each event fire only once, on the first frame the health fraction
                // is at or below its threshold, even if health later rises again.
                if (customCombatant.Health.PercentageFull <= customHpFraction1)
                {
                    if (!_reached1)
                    {
                        _reached1 = true;
                        onCustomHp1Reached.Invoke();
                    }
                }

                if (customCombatant.Health.PercentageFull <= customHpFraction2)
                {
                    if (!_reached2)
                    {
                        _reached2 = true;
                        onCustomHp2Reached.Invoke();
                    }
                }
            }
        }

        void CheckComplete()
        {
            // With no Combatant children the total is zero, but no death callback exists to call
            // this, so completion never fires.
            if (deadCount >= _totalMonsters)
            {
                onComplete.Invoke();
            }
        }
    }
}
