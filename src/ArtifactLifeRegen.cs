/// <summary>
/// Regenerates health after damage. A health proportion drop while alive starts the cooldown and
/// hooks `Heal` to `onBecomeReady`. Each time the artifact becomes ready, `Heal` restores 1 health
/// and restarts the cooldown. Full health clears the flag, zeroes `timeUntilReady` and unhooks
/// `Heal`. `_regening` keeps `Heal` from being hooked twice.
/// </summary>
public class ArtifactLifeRegen : Artifact
{
    private bool _regening = false;
    
    protected override void OnActivate()
    {
        LevelManager.Player.Health.ProportionChanged += OnChanged;
        LevelManager.Player.Health.onBecomeFull += OnFullyHealed;
        onTriggered.Invoke();
    }

    protected override void OnDeactivate()
    {
        LevelManager.Player.Health.ProportionChanged -= OnChanged;
        LevelManager.Player.Health.onBecomeFull -= OnFullyHealed;
        _regening = false;
    }

    private void OnChanged(float change)
    {
        if (_regening)
            return;

        if (change >= 0f)
            return;

        if (LevelManager.Player.IsDead)
            return;
        
        _regening = true;
        StartCooldown();
        onBecomeReady += Heal;
    }

    private void Heal()
    {
        if (!_regening)
            return;

        StartCooldown();
        LevelManager.Player.Health.RestoreFromRune(1);
    }

    private void OnFullyHealed()
    {
        _regening = false;
        timeUntilReady = 0f;
        onBecomeReady -= Heal;
    }
}
