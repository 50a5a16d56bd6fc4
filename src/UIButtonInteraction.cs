/*
 * Animates a button's visuals on selection. The visuals root slides 6 units along x over 0.07
 * unscaled seconds with an overshoot, and two glow objects are toggled. Deselect slides it back,
 * and Restore snaps it home without animating. Each call first stops any running tween, so two
 * tweens never fight over the position.
 */
using UnityEngine;
using Zalvavia;

public class UIButtonInteraction : MonoBehaviour
{
    [SerializeField] Transform visualsRoot;
    [SerializeField] GameObject selectedGlow;
    [SerializeField] GameObject selectedGlowNonMasked;
    /// <summary>
    /// The rest position is fixed at zero, so the visuals root is expected to sit at local (0, 0)
    /// when at rest.
    /// </summary>
    readonly Vector2 _originalPos = Vector2.zero;
    Tween<Vector2> _movementTween;
    const float _movementAmount = 6f;
    
    public void ShowSelected()
    {
        if(_movementTween)
        {
            _movementTween.Stop();
        }

        _movementTween = Tween<Vector2>.From(_originalPos).To(_originalPos.PlusX(_movementAmount)).ForTime(0.07f).UnscaledTime().WithType(TweenType.EaseOutOvershoot);
        TweenUtility.TweenLocalPosition(visualsRoot, _movementTween);
        selectedGlow.SetActive(true);
        selectedGlowNonMasked.SetActive(true);
    }

    public void ShowDeselected()
    {
        if(_movementTween)
        {
            _movementTween.Stop();
        }

        // The slide back always starts from the fully offset position, even if the select tween
        // was stopped partway.
        _movementTween = Tween<Vector2>.From(_originalPos.PlusX(_movementAmount)).To(_originalPos).ForTime(0.07f).UnscaledTime().WithType(TweenType.EaseOutOvershoot);
        TweenUtility.TweenLocalPosition(visualsRoot, _movementTween);
        selectedGlow.SetActive(false);
        selectedGlowNonMasked.SetActive(false);
    }

    public void Restore()
    {
        if(_movementTween)
        {
            _movementTween.Stop();
        }

        visualsRoot.localPosition = _originalPos;
        selectedGlow.SetActive(false);
        selectedGlowNonMasked.SetActive(false);
    }
}
