/*
 * Binds a Tween to one property of a Unity object and starts it. Each method captures the target
 * in a closure and stores it in the tween's valueRef, replacing any setter given via ForValue. It
 * then calls Begin, which registers the tween with TweenManager and runs one Update at once, so
 * with no delay the target is written before the method returns. The closures test the captured
 * object with Unity's bool conversion, so a destroyed target is skipped while the tween runs to
 * its end.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using UnityEngine.U2D;

namespace Zalvavia {
    public static class TweenUtility {
        
        /// <summary>
        /// The tween value goes through WithA on the image's current colour each frame, so red,
        /// green and blue stay as they are at that moment. The same tween is returned so the caller
        /// can keep it to Stop, ForceFinalize or test it as a bool.
        /// </summary>
        public static Tween<float> TweenAlpha(this Image img, Tween<float> tween) {
            Image im = img;
            tween.valueRef = a => {
                if(im) {
                    im.color = im.color.WithA(a);
                }
            };
            tween.Begin();
            return tween;
        }

        /// <summary>
        /// The void overloads give no handle back. A caller who needs to stop the tween early must
        /// keep its own reference to the tween it passed in.
        /// </summary>
        public static void TweenR(this Image img, Tween<float> tween) {
            Image im = img;
            tween.valueRef = r => {
                if(im) {
                    // The current colour is re-read on every write, so a TweenG or TweenB running
                    // on the same image at once changes its own channel without undoing this one.
                    im.color = im.color.WithR(r);
                }
            };
            tween.Begin();
        }
        
        public static void TweenG(this Image img, Tween<float> tween) {
            Image im = img;
            tween.valueRef = g => {
                if(im) {
                    im.color = im.color.WithG(g);
                }
            };
            tween.Begin();
        }
        
        public static void TweenB(this Image img, Tween<float> tween) {
            Image im = img;
            tween.valueRef = b => {
                if(im) {
                    im.color = im.color.WithB(b);
                }
            };
            tween.Begin();
        }

        /// <summary>
        /// Start and end are whole colours, blended by Color.LerpUnclamped during the run. Only the
        /// final frame uses the clamped Color.Lerp at curve value 1, so an overshooting curve can
        /// push channels past the end colour mid-run.
        /// </summary>
        public static Tween<Color> TweenColor(this Image img, Tween<Color> tween) {
            Image im = img;
            tween.valueRef = c => {
                if(im) {
                    im.color = c;
                }
            };
            tween.Begin();
            return tween;
        }
        
        /// <summary>
        /// The tween value is a position on the gradient, not a colour. A tween from 0 to 1 sweeps
        /// the whole gradient, and one from 0 to 0.5 sweeps only its first half. The gradient
        /// object itself is captured, so edits to it after this call show up on later frames.
        /// </summary>
        public static Tween<float> TweenColorByGradient(this Image img, Gradient gradient, Tween<float> tween) {
            Image im = img;
            tween.valueRef = t => {
                if(im) {
                    im.color = gradient.Evaluate(t);
                }
            };
            tween.Begin();
            return tween;
        }


        /// <summary>
        /// Same scheme as the Image overloads, applied to the SpriteRenderer colour.
        /// </summary>
        public static void TweenAlpha(this SpriteRenderer ren, Tween<float> tween) {
            SpriteRenderer re = ren;
            tween.valueRef = a => {
                if(re) {
                    re.color = re.color.WithA(a);
                }
            };
            tween.Begin();
        }
        
        public static void TweenR(this SpriteRenderer ren, Tween<float> tween) {
            SpriteRenderer re = ren;
            tween.valueRef = r => {
                if(re) {
                    ren.color = ren.color.WithR(r);
                }
            };
            tween.Begin();
        }
        
        public static void TweenG(this SpriteRenderer ren, Tween<float> tween) {
            SpriteRenderer re = ren;
            tween.valueRef = g => {
                if(re) {
                    re.color = re.color.WithG(g);
                }
            };
            tween.Begin();
        }
        
        public static void TweenB(this SpriteRenderer ren, Tween<float> tween) {
            SpriteRenderer re = ren;
            tween.valueRef = b => {
                if(re) {
                    re.color = re.color.WithB(b);
                }
            };
            tween.Begin();
        }

        public static void TweenAlpha(this SpriteShapeRenderer ren, Tween<float> tween) {
            SpriteShapeRenderer r = ren;
            tween.valueRef = a => {
                if(r) {
                    r.color = r.color.WithA(a);
                }
            };
            tween.Begin();
        }
        
        
        /// <summary>
        /// Image derives from Graphic, so a call on an Image binds to the more specific Image
        /// overload above. These overloads serve the remaining Graphic types.
        /// </summary>
        public static void TweenAlpha(this Graphic txt, Tween<float> tween) {
            Graphic t = txt;
            tween.valueRef = a => {
                if(t) {
                    t.color = t.color.WithA(a);
                }
            };
            tween.Begin();
        }
        
        public static void TweenR(this Graphic txt, Tween<float> tween) {
            Graphic t = txt;
            tween.valueRef = r => {
                if(t) {
                    t.color = t.color.WithR(r);
                }
            };
            tween.Begin();
        }
        
        public static void TweenG(this Graphic txt, Tween<float> tween) {
            Graphic t = txt;
            tween.valueRef = g => {
                if(t) {
                    t.color = t.color.WithG(g);
                }
            };
            tween.Begin();
        }
        
        public static void TweenB(this Graphic txt, Tween<float> tween) {
            Graphic t = txt;
            tween.valueRef = b => {
                if(t) {
                    t.color = t.color.WithB(b);
                }
            };
            tween.Begin();
        }

        /// <summary>
        /// Sets CanvasGroup.alpha directly, which fades everything under the group together.
        /// </summary>
        public static void TweenAlpha(this CanvasGroup group, Tween<float> tween) {
            CanvasGroup g = group;
            tween.valueRef = a => {
                if(g) {
                    g.alpha = a;
                }
            };
            tween.Begin();
        }
        
        /// <summary>
        /// Only x is replaced and y is re-read each frame, so a Y tween on the same RectTransform
        /// can run alongside this one.
        /// </summary>
        public static void TweenAnchoredPositionX(this RectTransform t, Tween<float> tween) {
            RectTransform tr = t;
            tween.valueRef = x => {
                if(tr) {
                    tr.anchoredPosition = tr.anchoredPosition.WithX(x);
                }
            };
            tween.Begin();
        }
        
        public static void TweenAnchoredPositionY(this RectTransform t, Tween<float> tween) {
            RectTransform tr = t;
            tween.valueRef = y => {
                if(tr) {
                    tr.anchoredPosition = tr.anchoredPosition.WithY(y);
                }
            };
            tween.Begin();
        }
        
        /// <summary>
        /// Works in world space through position. The LocalPosition variants use the
        /// parent-relative localPosition instead.
        /// </summary>
        public static void TweenPositionX(this Transform t, Tween<float> tween) {
            Transform tr = t;
            tween.valueRef = x => {
                if(tr) {
                    tr.position = tr.position.WithX(x);
                }
            };
            tween.Begin();
        }
        
        public static void TweenPositionY(this Transform t, Tween<float> tween) {
            Transform tr = t;
            tween.valueRef = y => {
                if(tr) {
                    tr.position = tr.position.WithY(y);
                }
            };
            tween.Begin();
        }
        
        public static void TweenLocalPositionX(this Transform t, Tween<float> tween) {
            Transform tr = t;
            tween.valueRef = x => {
                if(tr) {
                    tr.localPosition = tr.localPosition.WithX(x);
                }
            };
            tween.Begin();
        }
        
        public static void TweenLocalPositionY(this Transform t, Tween<float> tween) {
            Transform tr = t;
            tween.valueRef = y => {
                if(tr) {
                    tr.localPosition = tr.localPosition.WithY(y);
                }
            };
            tween.Begin();
        }
        
        /// <summary>
        /// The Vector2 value converts implicitly to a Vector3 with z set to 0. For example, (3, 4)
        /// puts the object at (3, 4, 0) whatever its previous z was.
        /// </summary>
        public static void TweenPosition(this Transform t, Tween<Vector2> tween) {
            Transform tr = t;
            tween.valueRef = x => {
                if(tr) {
                    tr.position = x;
                }
            };
            tween.Begin();
        }

        public static void TweenPosition(this Transform t, Tween<Vector3> tween) {
            Transform tr = t;
            tween.valueRef = x => {
                if(tr) {
                    tr.position = x;
                }
            };
            tween.Begin();
        }
        
        public static void TweenLocalPosition(this Transform t, Tween<Vector2> tween) {
            Transform tr = t;
            tween.valueRef = x => {
                if(tr) {
                    tr.localPosition = x;
                }
            };
            tween.Begin();
        }
        
        /// <summary>
        /// Moves the object relative to where it stands at call time. origin is read once here, so
        /// t must be alive when this is called. Each frame, localPosition becomes origin plus the
        /// tween value times amplitude, with z passed through from the current localPosition. For
        /// example, origin (2, 1), amplitude (0, 3) and value 0.5 give (2, 2.5). A 0 to 1 tween
        /// with the PingPong type ends at value 0, back at origin.
        /// </summary>
        public static void TweenLocalPositionRelative(this Transform t, Tween<float> tween, Vector2 amplitude) {
            Transform tr = t;
            Vector2 origin = tr.transform.localPosition;
            tween.valueRef = x => {
                if(tr) {
                    tr.localPosition = (origin + x * amplitude).WithZ(tr.localPosition.z);
                }
            };
            tween.Begin();
        }
        
        /// <summary>
        /// anchoredPosition is a Vector2, so unlike TweenPosition no z is zeroed.
        /// </summary>
        public static void TweenAnchoredPosition(this RectTransform t, Tween<Vector2> tween) {
            RectTransform tr = t;
            tween.valueRef = x => {
                if(tr) {
                    tr.anchoredPosition = x;
                }
            };
            tween.Begin();
        }
        
        /// <summary>
        /// Either tween may be null to leave that axis alone. The two run independently with their
        /// own duration, delay and curve. Each write re-reads localPosition, so neither overwrites
        /// the other's axis.
        /// </summary>
        public static void TweenLocalPosition(this Transform t, Tween<float> tweenX, Tween<float> tweenY) {
            Transform tr = t;
            if(tweenX != null) {
                tweenX.valueRef = x => {
                    if(tr) {
                        tr.localPosition = tr.localPosition.WithX(x);
                    }
                };
                tweenX.Begin();
            }
            if(tweenY != null) {
                tweenY.valueRef = y => {
                    if(tr) {
                        tr.localPosition = tr.localPosition.WithY(y);
                    }
                };
                tweenY.Begin();
            }
        }
        
        /// <summary>
        /// Same per-axis scheme as the two-tween TweenLocalPosition. The z scale is never touched.
        /// </summary>
        public static void TweenLocalScale(this Transform t, Tween<float> tweenX, Tween<float> tweenY) {
            Transform tr = t;
            if(tweenX != null) {
                tweenX.valueRef = x => {
                    if(tr) {
                        tr.localScale = tr.localScale.WithX(x);
                    }
                };
                tweenX.Begin();
            }
            if(tweenY != null) {
                tweenY.valueRef = y => {
                    if(tr) {
                        tr.localScale = tr.localScale.WithY(y);
                    }
                };
                tweenY.Begin();
            }
        }
        
        public static void TweenSizeDelta(this RectTransform t, Tween<Vector2> tweenXY) {
            RectTransform tr = t;
            tweenXY.valueRef = x => {
                if(tr) {
                    tr.sizeDelta = x;
                }
            };
            tweenXY.Begin();
        }
        
        /// <summary>
        /// One value drives both x and y scale. For example, 1.2 gives (1.2, 1.2, z), and z keeps
        /// its current value.
        /// </summary>
        public static void TweenLocalScale(this Transform t, Tween<float> tweenXY) {
            Transform tr = t;
            tweenXY.valueRef = x => {
                if(tr) {
                    tr.localScale = tr.localScale.WithX(x).WithY(x);
                }
            };
            tweenXY.Begin();
        }

        public static void TweenLocalScale(this Transform t, Tween<Vector3> tween) {
            Transform tr = t;
            tween.valueRef = scale => {
                if(tr) {
                    tr.localScale = scale;
                }
            };
            tween.Begin();
        }

        public static void TweenAudioVolume(this AudioSource s, Tween<float> tween) {
            AudioSource ss = s;
            tween.valueRef = v => {
                if(ss) {
                    ss.volume = v;
                }
            };
            tween.Begin();
        }
        
        /// <summary>
        /// Drives the Volume's blend weight, so 0 to 1 fades its profile in.
        /// </summary>
        public static void TweenVolumeWeight(this UnityEngine.Rendering.Volume s, Tween<float> tween) {
            Volume ss = s;
            tween.valueRef = v => {
                if(ss) {
                    ss.weight = v;
                }
            };
            tween.Begin();
        }
        
        /// <summary>
        /// property is a shader property ID, such as one from Shader.PropertyToID. The colour is
        /// read back every frame, so only its alpha changes.
        /// </summary>
        public static void TweenColorPropertyAlpha(this Material m, Tween<float> tween, int property) {
            Material mm = m;
            tween.valueRef = v => {
                if(mm) {
                    Color c = mm.GetColor(property);
                    mm.SetColor(property, c.WithA(v));
                }
            };
            tween.Begin();
        }
        
        public static void TweenFloatProperty(this Material m, Tween<float> tween, int property) {
            Material mm = m;
            tween.valueRef = v => {
                if(mm) {
                    mm.SetFloat(property, v);
                }
            };
            tween.Begin();
        }
        
        /// <summary>
        /// Only the alpha of the main colour changes; the tween value is an alpha, not a colour.
        /// </summary>
        public static void TweenAlpha(this Material m, Tween<float> tween) {
            Material mm = m;
            tween.valueRef = v => {
                if(mm) {
                    Color c = mm.color;
                    mm.color = c.WithA(v);
                }
            };
            tween.Begin();
        }

        /// <summary>
        /// The tween value is scaled by multiplier before it reaches the light. A 0 to 1 tween with
        /// multiplier 4 ends at intensity 4 and passes 2 halfway along a Linear curve.
        /// </summary>
        public static void TweenIntensity(this Light2D l, Tween<float> tween, float multiplier) {
            Light2D ll = l;
            tween.valueRef = v => {
                if(ll) {
                    ll.intensity = v * multiplier;
                }
            };
            tween.Begin();
        }
    }
}
