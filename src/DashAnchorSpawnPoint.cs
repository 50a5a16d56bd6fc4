/*
 * Keeps the most recently activated spawn point in a static field that DashAnchor teleports to.
 * Activating one also sets the player's last safe ground 6 units above it.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UltEvents;

public class DashAnchorSpawnPoint : MonoBehaviour
{
    [FormerlySerializedAs("fx")]
    [SerializeField]
    UltEvent onActivated;

    [SerializeField]
    UltEvent onTeleported;

	public static DashAnchorSpawnPoint current;

    public void Activate()
    {
        // Re-activating the current point does nothing, so its effects do not replay.
        if (current == this)
            return;

        LevelManager.Player.LastSafeGroundPosition = transform.position.PlusY(6f);

        onActivated.Invoke();

        current = this;
    }

    public void SendTeleported()
    {
        onTeleported.Invoke();
    }
}
