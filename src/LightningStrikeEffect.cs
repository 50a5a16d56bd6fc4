/*
 * Plays a lightning strike. Each play snaps back to the local position stored in Awake, fires
 * onPlay, starts the particles and moves the effect by movement, either at once or at speed.
 */
using System.Collections;
using UnityEngine;
using UltEvents;

public class LightningStrikeEffect : EffectBase
{
    [SerializeField] private UltEvent onPlay;
    [SerializeField] private Vector2 movement = new Vector2(0, 130f);
    [SerializeField] private bool instant = true;
    [SerializeField] private ParticleSystem pfx;
    [SerializeField] private float speed = 100f;
    [SerializeField] private bool playOnAwake = false;
    
    private Vector2 _originPos;
    
    public void SetMovement(Vector2 m) { movement = m; }

    private void Awake()
    {
        // The origin is captured once, so every later play starts from the same spot.
        _originPos = transform.localPosition;
        if (playOnAwake) Play();
    }
    
    protected override void OnPlay()
    {
        transform.localPosition = _originPos;
        onPlay.Invoke();
        StartCoroutine(MoveFX());
        pfx.Play();
    }

    protected override void OnStop()
    {
        
    }

    private IEnumerator MoveFX()
    {
        yield return null; // Wait for pfx to start.
        // The target is the origin plus movement, with z 0. With the default (0, 130) and speed
        // 100, a non-instant move takes about 1.3 seconds.
        Vector3 targetPos = _originPos + movement;
        if (instant) { transform.localPosition = targetPos; yield break; }
        while (transform.localPosition != targetPos)
        {
            // MoveTowards lands exactly on the target on the last step, so the inequality check
            // ends the loop.
            transform.localPosition = Vector2.MoveTowards(transform.localPosition, targetPos, speed*Time.deltaTime);
            yield return null;
        }
    }
}
