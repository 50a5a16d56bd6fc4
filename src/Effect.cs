/*
 * Older effect base whose Play overloads all feed one abstract Play. Missing values are filled
 * with a zero position, an up direction, power 1 and no parent. It plays itself when enabled if
 * playOnAwake is set.
 */
using System;
using UnityEngine;

[Obsolete]
public abstract class Effect : MonoBehaviour
{
    [Tooltip("It's actually gonna play on enable. Can't change var name - it will break existing values")]
    public bool playOnAwake;

    public abstract void Play(Vector2 position, Vector2 direction, float power, Transform parent = null);

    public void Play()
    {
        Play(Vector2.zero, Vector2.up, 1, null);
    }

    public void Play(Vector2 position)
    {
        Play(position, Vector2.up, 1, null);
    }

    public void Play(Vector2 position, Transform parent)
    {
        Play(position, Vector2.up, 1, parent);
    }

    private void PlayFromAnimEvent()
    {
        Play();
    }

    private void OnEnable()
    {
        if (playOnAwake) Play();
    }
}
