using UnityEngine;

/// <summary>
/// Marks a collider as a hazard (spikes, pits, ...), so that teleports and the player's safe-ground
/// checks keep away from it.
/// </summary>
public class Hazard : MonoBehaviour
{
}
