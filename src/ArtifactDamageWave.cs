/*
 * Turns a player attack into a delayed area hit. While equipped and off cooldown, an attack starts
 * a coroutine that waits `delay` seconds. It then spawns `aoe` at `origin`, attributes the hit to
 * the player and starts the cooldown. The `pending` handle links the listener, the coroutine and
 * deactivation, so one wave is scheduled at most.
 */
using System.Collections;
using Combat;
using UnityEngine;

public class ArtifactDamageWave : Artifact
{
    [SerializeField] private Hit aoe;
    [SerializeField] private Transform origin;
    [SerializeField] private float delay;
    /// <summary>
    /// Non-null exactly while a wave coroutine is waiting or running.
    /// </summary>
    private Coroutine pending;
    
    protected override void OnActivate()
    {
        EventCenter.AddListener<PlayerUsedAttackEvent>(OnPlayerUsedAttack);
    }

    protected override void OnDeactivate()
    {
        EventCenter.RemoveListener<PlayerUsedAttackEvent>(OnPlayerUsedAttack);
        // Stopping the waiting coroutine keeps a wave from spawning after the artifact is
        // deactivated.
        if (pending != null)
        {
            StopCoroutine(pending);
            pending = null;
        }
    }

    private void OnPlayerUsedAttack(PlayerUsedAttackEvent e)
    {
        if (!Equipped)
            return;
        
        if (!IsReady || pending != null)
            return;

        // Readiness is checked here but the cooldown starts only after the delay, so only one
        // wave may be pending at a time.
        pending = StartCoroutine(Cor());
    }

    IEnumerator Cor()
    {
        yield return new WaitForSeconds(delay);
        pending = null;
        var spawned = Instantiate(aoe, origin.position, Quaternion.identity);
        // The horizontal scale comes from the player's facing direction, so the wave points the
        // way the player faces.
        spawned.transform.localScale = spawned.transform.localScale.WithX(LevelManager.Player.FacingDirection);
        spawned.Source = LevelManager.Player.transform;
        spawned.SourceCenter = LevelManager.Player.Center;
        spawned.Dealer = LevelManager.Player;
        
        StartCooldown();
        onTriggered.Invoke();
    }

}
