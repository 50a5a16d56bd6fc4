/*
 * Each frame, stretches a beam sprite and its collider to the first hit along the object's up
 * axis, capped at maxLength. Enabling grows the sprite's scale from 0.1 to 1 with an overshoot and
 * turns the collider on 0.02 s later. FadeOut shrinks the scale back, switches the collider off at
 * once and hides the sprite when the shrink ends.
 */
using Zalvavia;
using UnityEngine;

public class RayScaler : MonoBehaviour {
    [SerializeField] private float maxLength = 500f;
    [SerializeField] private float fadeDuration = .4f;
    [SerializeField] private float fadeOutDuration = .2f;
    [SerializeField] private SpriteRenderer ren;
    [SerializeField] private Collider2D col;
    
    private Tween<float> _xScaleTween;

    public void FadeOut() {
        // A disabled collider means a fade-out is already under way, or the beam is still inside
        // its first 0.02 s, so the call is ignored.
        if (!col.enabled)
            return;
        
        // Stopping the running tween keeps the grow and shrink from driving the scale at the same
        // time.
        if(_xScaleTween)
            _xScaleTween.Stop();
                    
        _xScaleTween = Tween.From(1f).To(.1f)
           .WithType(TweenType.Linear)
           .ForTime(fadeOutDuration)
           .Callback(TurnOffRen);
        TweenUtility.TweenLocalScale(ren.transform, _xScaleTween);
        
        TurnColOff();
    }

    private void TurnOffRen() {
        if (ren)
            ren.gameObject.SetActive(false);
    }

    private void Update() {
        var r = Physics2DUtility.RaycastForDefaultAndFG(transform.position, transform.up, maxLength);
        var y = r ? r.distance : maxLength;

        ren.size = ren.size.WithY(y);
        // The sprite is lengthened through its size and the collider through its transform's y
        // scale, both set to the same distance.
        col.transform.localScale = col.transform.localScale.WithY(y);
    }

    void OnEnable() {
        Invoke(nameof(TurnColOn), .02f);
        ren.gameObject.SetActive(true);
        
        _xScaleTween = Tween.From(.1f).To(1f)
           .WithType(TweenType.EaseOutOvershoot)
           .ForTime(fadeDuration);
        TweenUtility.TweenLocalScale(ren.transform, _xScaleTween);
    }

    void TurnColOn() {
        col.enabled = true;
    }

    void TurnColOff() {
        col.enabled = false;
    }

    void OnDisable() {
        TurnColOff();
    }
}
