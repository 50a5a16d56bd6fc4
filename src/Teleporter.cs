/*
 * Pairs two Teleporters when one is enabled. Perform then drops the object onto whatever a
 * 100-unit downward raycast finds below the partner. The cooldown is shared: a call is refused
 * while either teleporter is inside its own cooldown.
 */
using Combat;
using UltEvents;
using UnityEngine;
using UnityEngine.Serialization;

public class Teleporter : MonoBehaviour
{
    [SerializeField] private float cooldown = 0.3f;

    /// <summary>
    /// Starting at -MaxValue makes the first cooldown check strongly negative, so the first use
    /// always passes.
    /// </summary>
    private float _lastTimePerformed = -float.MaxValue;
    private Teleporter _other;

    // Auto-pair this teleporter with the other active one in the scene.
    private void OnEnable()
    {
        // With more than two active, each one found gets this as its partner, while _other ends up
        // as the last one FindObjectsOfType returns.
        foreach (var t in FindObjectsOfType<Teleporter>())
        {
            if (t != this)
            {
                t._other = this;
                _other = t;
            }
        }
    }

    public void Perform(GameObject obj)
    {
        // Example: A used at t=10 with a 0.3 cooldown, so Perform on B at 10.2 returns because A
        // still has 0.1 s remaining.
        if (Mathf.Max(_lastTimePerformed + cooldown - Time.time,
                _other._lastTimePerformed + _other.cooldown - Time.time) > 0)
            return;

        // The cooldown is consumed even if the raycast then hits nothing and the object stays put.
        _lastTimePerformed = Time.time;

        RaycastHit2D hit =
            Physics2DUtility.RaycastForDefault(_other.transform.position, Vector2.down, 100f);

        if (hit)
            obj.GetComponent<Combatant>().SetPosition(hit.point);
    }
}
