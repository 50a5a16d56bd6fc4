/*
 * Plays a scripted gathering of collectible parts. StartShow fires onStart and pushes each part
 * outward. The parts then shake, are pulled back to where they began, and onJoin fires. Each step
 * schedules the next with Invoke, and the originalPositions recorded at the start are what the
 * join returns to.
 */
using UnityEngine;
using UnityEngine.Events;
using Cinemachine;
using Zalvavia;

public class CollectiblesConjunctor : MonoBehaviour
{
    [SerializeField] private float chargeTime = 1;
    [SerializeField] private float chargeShakeMultiplier = 1;
    [SerializeField] private Vector2 dragMultiplier = Vector2.one;
    [SerializeField] private float dragTime = 2;
    [SerializeField] private float joinTime = 2;
    [SerializeField] private float afterJoinDelay = 2;
    [SerializeField] private AnimationCurve dragCurve;
    [SerializeField] private AnimationCurve joinCurve;
    [SerializeField] private AnimationCurve whileChargingShakeCurve;
    [SerializeField] private Transform center;
    [SerializeField] private Transform[] collectiblePartsParents;
    [SerializeField] private Transform[] shakableCollectibleParts;
    [SerializeField] private bool shakeOnJoin = true;
    [SerializeField] private UnityEvent onJoin;
    [SerializeField] private UnityEvent onStart;
    [SerializeField] private UnityEvent onAfterJoinDelayPassed;

    private Vector2[] originalPositions;

    public void StartShow()
    {
        Drag();
    }

    private void CalculateOriginalPositions()
    {
        // Positions are recorded at the start of each show, so the join returns parts to wherever
        // they sat at that moment.
        originalPositions = new Vector2[collectiblePartsParents.Length];
        for (var i = 0; i < collectiblePartsParents.Length; i++)
        {
            originalPositions[i] = collectiblePartsParents[i].localPosition;
        }
    }
    
    private void Drag()
    {
        onStart.Invoke();
        
        CalculateOriginalPositions();
        
        // Parts spread out from the parent's local origin, not from the center transform.
        var center = Vector2.zero;
        
        for (var i = 0; i < originalPositions.Length; i++)
        {
            // Vector2 multiplication works per component, so a part at (10, -4) with a multiplier
            // of (1, 1) moves to (20, -8).
            var dist = (originalPositions[i] - center) * dragMultiplier;
            var target = originalPositions[i] + dist;

            var tweenX = Tween.From(originalPositions[i].x).To(target.x).ForTime(dragTime).WithCurve(dragCurve);
            var tweenY = Tween.From(originalPositions[i].y).To(target.y).ForTime(dragTime).WithCurve(dragCurve);
            TweenUtility.TweenLocalPosition(collectiblePartsParents[i], tweenX, tweenY);
        }
        
        // Charging starts while the last quarter of the outward tween is still playing.
        Invoke(nameof(Charge), dragTime * 0.75f);
    }

    private void Charge()
    {
        foreach (var item in shakableCollectibleParts)
        {
            item.Shake(whileChargingShakeCurve, chargeTime, 1f, null, false);
        }

        // The pull-back takes joinTime, so starting it chargeTime - joinTime after the shake
        // begins makes both end together. For example, a charge of 3 and a join of 2 start the
        // pull-back after 1 s.
        Invoke(nameof(StartJoin), chargeTime - joinTime);
    }

    private void StartJoin()
    {
        for (var i = 0; i < collectiblePartsParents.Length; i++)
        {
            // Tweens start from the current position, wherever the drag and the shake left the
            // part.
            var tweenX = Tween.From(collectiblePartsParents[i].localPosition.x).To(originalPositions[i].x).ForTime(joinTime).WithCurve(joinCurve);
            var tweenY = Tween.From(collectiblePartsParents[i].localPosition.y).To(originalPositions[i].y).ForTime(joinTime).WithCurve(joinCurve);
            TweenUtility.TweenLocalPosition(collectiblePartsParents[i], tweenX, tweenY);
        }

        // Join fires just after the pull-back tweens have had time to finish.
        Invoke(nameof(Join), joinTime + 0.016f);
    }
    
    private void Join()
    {
        onJoin.Invoke();
        if (shakeOnJoin) transform.Shake(7, 2, null, false);
        Invoke(nameof(AfterJoinDelayed), afterJoinDelay);
    }

    private void AfterJoinDelayed()
    {
    }
}
