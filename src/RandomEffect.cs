/*
 * Plays one randomly chosen child effect each time it is played, optionally after a delay, raising
 * onPlay once the child starts and onStop when stopped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UltEvents;

public class RandomEffect : EffectBase
{
    #region Fields

    [Space]
    public UltEvent onPlay;
    public UltEvent onStop;
    [Space]
    public float delay;
    [Space]
    public bool playOnEnable;

    [ReadOnly, SerializeField]
    private List<EffectBase> effects;
    private Coroutine _wait;

    #endregion

    #region Methods

    private void OnValidate()
    {
        // Rebuilds the list from scratch on every validation so it follows the current children in
        // order, one EffectBase per child.
        effects = new();

        for (int i = 0; i < transform.childCount; i++)
            effects.Add(transform.GetChild(i).GetRequiredComponent<EffectBase>());
    }
    private void OnEnable()
    {
        if (playOnEnable)
            Play();
    }
    protected override void OnPlay()
    {
        // Skips playing when the object itself is inactive, unless instantiable is set.
        if (!gameObject.activeSelf && !instantiable)
            return;

        // A positive delay defers the pick to a coroutine whose handle is kept so OnStop can
        // cancel it.
        if (delay > 0)
            _wait = StartCoroutine(WaitBeforePlay());
        else
            DoPlay();
    }
    private IEnumerator WaitBeforePlay()
    {
        yield return new WaitForSeconds(delay);
        DoPlay();
    }
    private void DoPlay()
    {
        // Integer Random.Range excludes the maximum, so with three children the index is 0, 1 or
        // 2.
        effects[Random.Range(0, effects.Count)].Play();
        onPlay.Invoke();
    }
    protected override void OnStop()
    {
        // Cancels a pending delayed play; onStop is raised whether or not one was pending.
        if (_wait != null) StopCoroutine(_wait);
        _wait = null;
        onStop.Invoke();
    }

    #endregion
}
