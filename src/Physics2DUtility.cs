using System.Collections.Generic;
using Combat;
using UnityEngine;

/// <summary>
/// Physics queries the game repeats, each on the layers its name says. Solid level geometry lies on
/// the "Default" layer and the foreground layer "FG"; hazards are colliders that carry a
/// <see cref="Hazard"/> or the "Hazard" tag, on any layer; combatants are found by their
/// <see cref="Combatant"/> component, on any layer.
/// </summary>
public static class Physics2DUtility
{
    private static int DefaultMask => LayerMask.GetMask("Default");
    private static int DefaultAndFGMask => LayerMask.GetMask("Default", "FG");

    public static RaycastHit2D RaycastForDefault(Vector2 origin, Vector2 direction, float distance) =>
        Physics2D.Raycast(origin, direction, distance, DefaultMask);

    public static RaycastHit2D RaycastForDefaultAndFG(this Vector2 origin, Vector2 direction, float distance) =>
        Physics2D.Raycast(origin, direction, distance, DefaultAndFGMask);

    public static Collider2D OverlapPointDefaultAndFG(Vector2 point) =>
        Physics2D.OverlapPoint(point, DefaultAndFGMask);

    /// <summary>
    /// The nearest hazard along the ray. Other colliders do not stop the ray.
    /// </summary>
    public static RaycastHit2D RaycastForHazard(Vector2 origin, Vector2 direction, float distance)
    {
        foreach (var hit in Physics2D.RaycastAll(origin, direction, distance))
        {
            if (IsHazard(hit.collider)) return hit;
        }

        return default;
    }

    public static bool OverlapPointForHazards(Vector2 point)
    {
        foreach (var col in Physics2D.OverlapCircleAll(point, 0f))
        {
            if (IsHazard(col)) return true;
        }

        return false;
    }

    /// <summary>
    /// True when no Default or FG collider lies between the two points.
    /// </summary>
    public static bool HasLineOfSight(Vector2 from, Vector2 to)
    {
        Vector2 line = to - from;
        return !RaycastForDefaultAndFG(from, line, line.magnitude);
    }

    /// <summary>
    /// Combatants whose own collider overlaps the circle, each once.
    /// </summary>
    public static List<Combatant> OverlapCircleForCombatants(Vector2 center, float radius) =>
        CombatantsOf(Physics2D.OverlapCircleAll(center, radius));

    /// <summary>
    /// Combatants whose own collider overlaps the axis-aligned box, each once.
    /// </summary>
    public static List<Combatant> OverlapBoxForCombatants(Vector2 center, Vector2 size) =>
        CombatantsOf(Physics2D.OverlapBoxAll(center, size, 0f));

    /// <summary>
    /// The living enemy combatant whose center is nearest to the position, within the radius;
    /// null when there is none.
    /// </summary>
    public static Combatant FindNearestTarget(Vector2 position, float radius)
    {
        Combatant nearest = null;
        float nearestSqr = radius * radius;
        foreach (var combatant in OverlapCircleForCombatants(position, radius))
        {
            if (combatant.IsDead || combatant.Faction != Faction.Enemy) continue;
            float sqr = ((Vector2)combatant.Center.position - position).sqrMagnitude;
            if (sqr > nearestSqr) continue;
            nearestSqr = sqr;
            nearest = combatant;
        }

        return nearest;
    }

    private static bool IsHazard(Collider2D col) => col.CompareTag("Hazard") || col.GetComponentInParent<Hazard>();

    private static List<Combatant> CombatantsOf(Collider2D[] colliders)
    {
        var combatants = new List<Combatant>();
        foreach (var col in colliders)
        {
            var combatant = col.GetComponent<Combatant>();
            if (combatant && !combatants.Contains(combatant)) combatants.Add(combatant);
        }

        return combatants;
    }
}
