using UnityEngine;

/// <summary>
/// Counts the player's hits on characters. Each hit raises ComboCounterAddedEvent; the combo drops back to 0, raising
/// ComboCounterDroppedEvent, when the player is hurt, when no hit lands within the drop delay, or when the counter goes
/// away with its scene.
/// </summary>
public class ComboCounter : MonoBehaviour
{
    /// <summary>
    /// Seconds without a hit after which the combo drops.
    /// </summary>
    [SerializeField] private float dropDelay = 3f;

    private float _lastHitTime;

    public static int CurrentCombo { get; private set; }

    private void OnEnable()
    {
        EventCenter.AddListener<PlayerDealtDamageEvent>(OnPlayerDealtDamage);
        EventCenter.AddListener<PlayerTakenDamageEvent>(OnPlayerTakenDamage);
    }

    private void OnDisable()
    {
        EventCenter.RemoveListener<PlayerDealtDamageEvent>(OnPlayerDealtDamage);
        EventCenter.RemoveListener<PlayerTakenDamageEvent>(OnPlayerTakenDamage);
        Drop();
    }

    private void Update()
    {
        if (CurrentCombo > 0 && Time.time - _lastHitTime > dropDelay)
        {
            Drop();
        }
    }

    private void OnPlayerDealtDamage(PlayerDealtDamageEvent e)
    {
        if (!e.IsCharacter)
        {
            return;
        }
        _lastHitTime = Time.time;
        CurrentCombo++;
        EventCenter.Invoke(new ComboCounterAddedEvent());
    }

    private void OnPlayerTakenDamage(PlayerTakenDamageEvent e)
    {
        Drop();
    }

    private static void Drop()
    {
        if (CurrentCombo <= 0)
        {
            return;
        }
        CurrentCombo = 0;
        EventCenter.Invoke(new ComboCounterDroppedEvent());
    }
}
