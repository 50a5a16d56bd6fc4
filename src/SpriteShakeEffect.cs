/*
 * Shakes a sprite through a Shake extension. On Play it shakes the renderer on this object. When
 * shakeOnCombatantStun is set, every stun also shakes the renderer of a combatant found two or
 * three levels up the hierarchy.
 */
using NUnit.Framework;
using UnityEngine;

using static Zalvavia.TweenUtility;
using static Zalvavia.Tween;

public class SpriteShakeEffect : EffectBase
{
    [SerializeField] bool shakeOnCombatantStun = false;
    [SerializeField] bool playOnEnable = false;
    [SerializeField] int shakeCount = 9;
    [SerializeField] int ticksBetweenShakes = 2;

    #region Private vars
    Combat.Combatant _combatant;
    SpriteRenderer _ren;
    #endregion

    SpriteRenderer Ren => _ren ?? (_ren = GetComponent<SpriteRenderer>());

    void OnEnable()
    {
        if (shakeOnCombatantStun)
        {
            // The grandparent is searched first, then the great-grandparent; the assert fails if
            // neither holds a combatant.
            if (!_combatant)
                _combatant = transform.parent.parent.GetComponent<Combat.Combatant>();
            if (!_combatant)
                _combatant = transform.parent.parent.parent.GetComponent<Combat.Combatant>();
            Assert.IsNotNull(_combatant);
            _combatant.onStun += OnStun;
        }

        if (playOnEnable)
            Play();
    }

    void OnStun()
    {
        _combatant.Renderer.Shake(shakeCount, ticksBetweenShakes);
    }

    protected override void OnPlay()
    {
        Ren?.Shake(shakeCount, ticksBetweenShakes);
    }

    protected override void OnStop()
    {

    }
}
