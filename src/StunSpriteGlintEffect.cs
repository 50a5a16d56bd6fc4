/*
 * Tints a combatant with an added glint color while it is stunned. Stun sets the tint, and while
 * grounded a coroutine holds it until the stun nears its end. It then blinks between two tints
 * until less than 0.1 s remains, and clears. Leaving the ground while stunned and not flying stops
 * the blinking and holds the solid tint, and landing restarts it. Unstun and death clear the
 * color.
 */
using UnityEngine;
using Combat;
using System.Collections;

public class StunSpriteGlintEffect : SpriteGlintEffect
{
    readonly Color _stunColor = new Color(1, 0.82f, 0.4f, 0.36f);
    readonly Color _blinkingContrast = new Color(1, 0.85f, 0.4f, 0.2f);
    readonly Color _clear = Color.clear;

    const float BLINK_FREQ = 0.065f;
    const float BLINK_START_TIME = 0.7f;
    const float BLINK_END_TIME = 0.1f;

    Coroutine _cor;

    private void OnEnable()
    {
        // These subscriptions mirror OnDisable, so a disabled object receives no events.
        combatant.onUnstun += OnUnstun;
        combatant.onStun += OnStun;
        combatant.onDeath.DynamicCalls += OnDeath;
        combatant.Movement.onUngrounded += OnUngrounded;
        combatant.Movement.onGrounded += OnGrounded;
    }

    private void OnDisable()
    {
        combatant.onUnstun -= OnUnstun;
        combatant.onStun -= OnStun;
        combatant.onDeath.DynamicCalls -= OnDeath;
        combatant.Movement.onUngrounded -= OnUngrounded;
        combatant.Movement.onGrounded -= OnGrounded;
    }

    private void OnUnstun()
    {
        StopAllCoroutines();
        SetAddedColor(_clear);
    }

    private void OnStun()
    {
        if (combatant.IsDead)
            return;

        // Stopping coroutines first means a second stun never leaves two blink loops running.
        StopAllCoroutines();
        SetAddedColor(_stunColor);
        if (combatant.IsGrounded)
        {
            StartCoroutine(UpdateColor());
        }
    }

    private void OnDeath(Hit h)
    {
        OnUnstun();
    }

    private void OnUngrounded()
    {
        if (combatant.IsDead)
            return;

        if (combatant.Stunned && !combatant.Flying)
        {
            StopAllCoroutines();
            SetAddedColor(_stunColor);
        }
    }

    private void OnGrounded()
    {
        if (combatant.IsDead)
            return;

        if (combatant.Stunned && !combatant.Flying)
        {
            StopAllCoroutines();
            StartCoroutine(UpdateColor());
            SetAddedColor(_stunColor);
        }
    }

    private IEnumerator UpdateColor()
    {
        var wait = new WaitForSeconds(BLINK_FREQ);
        yield return null;

        SetAddedColor(_stunColor);
        while (true)
        {
            // Jumps straight to the blink window: with 2 s of stun left it waits 1.3 s, until 0.7
            // s remain.
            if (combatant.StunTimeLeft > BLINK_START_TIME)
                yield return new WaitForSeconds(combatant.StunTimeLeft - BLINK_START_TIME);
            if (combatant.StunTimeLeft < BLINK_END_TIME)
            {
                SetAddedColor(_clear);
                yield break;
            }
            // Each blink cycle takes two waits of 0.065 s, so the 0.6 s window holds about four or
            // five cycles.
            SetAddedColor(_stunColor);
            yield return wait;
            SetAddedColor(_blinkingContrast);
            yield return wait;
        }

    }
}
