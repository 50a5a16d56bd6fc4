/*
 * Fades a group of UI graphics in and out and can play a pop-in that scales from 0 to 1 while
 * tinting from white to the resting color. Awake records the first graphic's color and alpha as
 * the resting values. Show and Hide share one alpha tween, stopping it before starting a new one,
 * so a fade can be cut short by the opposite call. Both run Awake first if Unity has not yet
 * called it.
 */
using System;
using System.Collections.Generic;
using Zalvavia;
using UnityEngine;
using UnityEngine.UI;

public class AnimatedGraphicDisplay : MonoBehaviour {

	[SerializeField] AnimationCurve scaleAnimCurve;

	[SerializeField] float scaleAnimTime = 0.15f;
	TweenType fadeInType = TweenType.EaseOut;
	TweenType fadeOutType = TweenType.EaseOut;
	[SerializeField] List<Graphic> graphics;
	[SerializeField] bool unscaledTime;

	protected List<Graphic> Graphics => graphics;
	public bool Showing { get; private set; }
	Tween<float> _scaleTween;
	Tween<Color> _colorTween;
	Tween<float> _alphaTween;
	float _originAlpha;
	Color _originColor;
	bool _awake;


	/// <summary>
	/// The _awake guard lets Show and Hide run this early on an object that has never been active,
	/// without redoing it when Unity later calls Awake.
	/// </summary>
	private void Awake() {
		if (_awake) return;
		var graphic = GetComponent<Graphic>();
		if (graphic && !graphics.Contains(graphic)) graphics.Add(graphic);
		// At least one graphic is required here, counting this object's own Graphic if it has one.
		// The first entry's color becomes the resting color for every tween.
		_originColor = Graphics[0].color;
		_originAlpha = Graphics[0].color.a;
		if (_alphaTween) _alphaTween.Stop();
		// Counts as showing only if the graphics start visible, for example an initial alpha of
		// 0.4 gives true.
		Showing = _originAlpha > 0;
		_awake = true;
	}

	protected virtual void Start() {
		
	}

	/// <summary>
	/// Meant for subclasses. Both tweens use scaleAnimTime, so the white flash and the scale curve
	/// end together.
	/// </summary>
	protected void AnimateScaleAndColor() {
		_scaleTween?.Stop();
		_colorTween?.Stop();

		_colorTween = Tween<Color>.From(Color.white).To(_originColor).ForTime(scaleAnimTime).ForValue(x => {
			foreach (var g in graphics) {
				// WithA keeps each graphic's own alpha, so this tint runs alongside a fade without
				// overriding it.
				g.color = x.WithA(g.color.a);
			}
		}).Begin();

		_scaleTween = Tween.From(0.0f).To(1.0f).ForTime(scaleAnimTime).WithCurve(scaleAnimCurve);
		TweenUtility.TweenLocalScale(transform, _scaleTween);
	}

	public void Show(float fadeDuration = 0.0f) {
		if (!_awake) Awake();
		if (_alphaTween) _alphaTween.Stop();
        
		// An instant show sets alpha to 1 whatever the resting alpha, while a timed fade runs up
		// to _originAlpha.
		if (fadeDuration <= 0) {
			foreach (var g in graphics) {
				if (!g) continue;
				g.color = g.color.WithA(1);
			}
		}
		else {
			_alphaTween = Tween.From(0f).To(_originAlpha).ForTime(fadeDuration).At(graphics[0].color.a)
				.WithType(fadeInType).ForValue(x => {
					foreach (var g in graphics) {
						g.color = g.color.WithA(x);
					}
				});
			// Unscaled time keeps the fade running when the time scale is changed or zero.
			if (unscaledTime) _alphaTween.UnscaledTime();
			_alphaTween.Begin();
		}
		
		Showing = true;
	}

	public void Hide(float fadeDuration = 0.0f, float delay = 0.0f) {
		if (!_awake) Awake();
		
		// Showing turns false at once, even while a delayed fade has not yet started.
		Showing = false;
		if (_alphaTween) _alphaTween.Stop();
		
		if (fadeDuration <= 0) {
			foreach (var g in graphics) {
				g.color = g.color.WithA(0);
			}
		}
		else {
			_alphaTween = Tween.From(_originAlpha).To(0).ForTime(fadeDuration).At(_originAlpha - graphics[0].color.a)
				.WithType(fadeOutType).ForValue(x => {
					foreach (var g in graphics) {
						if (!g) continue;
						g.color = g.color.WithA(x);
					}
				}).In(delay);
			if (unscaledTime) _alphaTween.UnscaledTime();
			_alphaTween.Begin();
		}
	}

	/// <summary>
	/// The graphic at graphicID must be a TMP_Text, or the cast throws.
	/// </summary>
	public void SetText(int graphicID, string text) {
		((TMPro.TMP_Text)graphics[graphicID]).text = text;
	}
}
