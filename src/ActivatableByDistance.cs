using UnityEngine;

/// <summary>
/// distance is in world units; the gizmo draws it as a sphere around the object.
/// </summary>
public class ActivatableByDistance : MonoBehaviour
{
    /// <summary>
    /// This is a  reference of Combatant attached on this gameObject.
    /// </summary>
    Combat.Combatant _combatant;
    public Combat.Combatant Combatant => _combatant;

    public float distance = 400f;
    private void Awake()
    {
        _combatant = GetComponent<Combat.Combatant>();
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere(transform.position, distance);
    }
}
