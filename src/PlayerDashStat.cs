/*
 * Dash charges built on Stat that refill all at once after they run out. The refill needs a
 * cooldown to pass and the player to have touched ground or a wall.
 */
using Combat;
using UltEvents;
using UnityEngine;

public class PlayerDashStat : Stat
{
    public AnimationCurve movementCurve;

    public UltEvent onUpgradedBecomeFull;

    private static Fjor _player;
    private bool _startedWhenGrounded;
    private float _timeSinceLastUsed;
    
    public int DashesLeft => CurrentValue;

    public bool CanRegenerate { get; set; } = true;
    
    public bool SpendDash(int amount) => Spend(amount);

    public void RestoreDash() => RestoreFull();
    
    private float Cooldown => 0.98f;

    private void Awake()
    {
        _player = LevelManager.Player;
        // Landing after a dash marks it as grounded, which lets regeneration go ahead.
        _player.Movement.onGrounded += () => _startedWhenGrounded = true;
        Reduced += OnUsed;
        onBecomeFull.DynamicCalls += Telegraph;
        // Clinging to a wall refills all dashes at once.
        _player.onWallCling += RestoreFull;
    }

    private void OnUsed()
    {
        _timeSinceLastUsed = 0;
        _startedWhenGrounded = _player.IsGrounded;
    }

    private void Update()
    {
        if (CurrentValue > 0) return;

        if (!CanRegenerate) return;
        
        // The timer keeps running in the air, so landing after the cooldown refills at once.
        _timeSinceLastUsed += Time.deltaTime;

        if (!_startedWhenGrounded && !_player.IsGrounded && !_player.WallClinging) return;
        
        var modifiedCooldown = Cooldown;
        // Both reductions multiply: 0.98 × 0.73 × 0.865 gives about 0.62 s.
        if (ArtifactInventory.IsActive<ArtifactReduceDashCD>()) modifiedCooldown *= 0.73f;
        if (SkillTree.IsUnlocked("DashLessCooldown")) modifiedCooldown *= 0.865f;
        
        if (_timeSinceLastUsed >= modifiedCooldown)
            RestoreFull();
    }

    private void Telegraph()
    {
        // The refill signal is raised only once the Dash skill is unlocked.
        if (!SkillTree.IsUnlocked("Dash")) return;
        
        onUpgradedBecomeFull.Invoke();
    }
}
