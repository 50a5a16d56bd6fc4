/*
 * When an object enters this trigger, the serialized owner switches its Target to that object and
 * remembers its old Target. The old Target is restored when the new one dies. Once a target is
 * set, later entries are ignored.
 */
using Combat;
using UnityEngine;

public class AggroToNeutral: Trigger
{
    [SerializeField]
    Combatant owner;

    Combatant target;

    GameObject previousTarget;

    protected override void OnEntered(GameObject obj)
    {
        if (target)
            return;

        previousTarget = owner.Target;
        target = obj.GetComponent<Combatant>();
        target.onDeath.DynamicCalls += OnTargetDied;
        owner.onDeath.DynamicCalls += OnOwnerDied;

        owner.Target = obj;
    }

    void OnTargetDied(Hit a)
    {
        owner.Target = previousTarget;
    }

    void OnOwnerDied(Hit a)
    {
        target.onDeath.DynamicCalls -= OnTargetDied;
    }
}
