/*
 * When played, fades a LineRenderer's alpha from maxAlpha to zero over duration and fires onPlay.
 * Each frame, point 0 follows this transform, while point 1 is set through SetTargetPos.
 */
using UltEvents;
using UnityEngine;

public class LineEffect : EffectBase
{
    [SerializeField] private float duration = 0.25f;
    [SerializeField] private float maxAlpha = 0.5f;
    [SerializeField] private LineRenderer renderer;
    public UltEvent onPlay;

    private void Start()
    {
        // World space is needed because both points are written as world positions.
        renderer.useWorldSpace = true;
    }

    private void OnValidate()
    {
        if (!renderer)
        {
            renderer = GetComponent<LineRenderer>();
        }
    }

    public void SetTargetPos(Transform t)
    {
        // Point 1 is set once from the target's current position and does not follow it
        // afterwards.
        renderer.SetPosition(1, t.position);
    }
    
    #region No Instance Base Hooks
    protected override void OnPlay()
    {
        Zalvavia.Tween.From(maxAlpha).To(0).ForTime(duration).ForValue(
            x =>
            {
                // WithA changes only alpha, keeping each end's RGB.
                renderer.startColor = renderer.startColor.WithA(x);
                renderer.endColor = renderer.endColor.WithA(x);
            }).Begin();
        
        onPlay.Invoke();
    }
    
    private void Update()
    {
        renderer.SetPosition(0, transform.position);
    }

    protected override void OnStop()
    {
        ;
    }
    
    #endregion
}
