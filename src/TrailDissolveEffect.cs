/*
 * Drives a dissolve shader on one renderer: playing it tweens _DissolveAmount from 0 to 1,
 * optionally after a delay, looped or on unscaled time. Color and scale overrides are written to
 * the material at play and again every frame, so inspector edits show while it runs. A target set
 * by SetMoveTarget is chased only briefly after each play, then the effect stays where it is.
 */
using UnityEngine;
using Zalvavia;
using UnityEngine.Serialization;

public class TrailDissolveEffect : EffectBase
{
  private static readonly int DissolveProp = Shader.PropertyToID("_DissolveAmount");
  private static readonly int EdgeColor1 = Shader.PropertyToID("_DissolveEdgeColorInner");
  private static readonly int EdgeColor2 = Shader.PropertyToID("_DissolveEdgeColorMid");
  private static readonly int EdgeColor3 = Shader.PropertyToID("_DissolveEdgeColorOuter");
  private static readonly int ScaleProp = Shader.PropertyToID("_DissolveScale");
  private static readonly int ScrollSpeedProp = Shader.PropertyToID("_ScrollSpeed");

  /// <summary>
  /// Material that all property writes go to, cached by Awake or the Renderer setter; writes throw
  /// while it is null.
  /// </summary>
  private Material _mat;

  public Renderer Renderer
  {
    get => ren;
    set
    {
      this.ren = value;
      // Re-caching here sends later writes to the new renderer's material instead of the old one.
      this._mat = ren.material;
    } 
  }

  [SerializeField] private Renderer ren;

  [SerializeField] private float duration = 0.8f;
  [SerializeField] private bool playOnEnable;
  [SerializeField] private bool startFromZero;
  [SerializeField] private bool unscaledTime;
  [SerializeField] private float delay;
  [SerializeField] private AnimationCurve curve;
  [SerializeField] private bool loop;

  [SerializeField] private bool overrideColor;
  [SerializeField, ColorUsage(true, true)] private Color color;

  [SerializeField] private bool overrideColorInner;
  [SerializeField, ColorUsage(true, true)] private Color colorInner;

  [SerializeField] private bool overrideScale;
  [SerializeField] private float scale = 1;

  [SerializeField] private bool scroll;
  [FormerlySerializedAs("followPlayer"), SerializeField] private bool followTarget;
  [SerializeField] private Vector2 scrollSpeed;

  [SerializeField] private float followSpeed = 30f;
  [SerializeField] private float detachDelay = 0.1f;

  private Tween<float> _dissolveTween;
  private float _startTime;
  private Vector2 _moveTarget;


  private bool _awaken;
  
  private void Awake()
  {
    if(_awaken)
      return;

    _awaken = true;
    if (ren)
    {
      _mat = Renderer.material;
    }
  }

  void OnEnable()
  {
    if (playOnEnable)
    {
      Play();
    }
  }

  private void Update()
  {
    if(overrideColor)
      SetDissolveEdgeColor(color);

    if (overrideColorInner)
      SetDissolveEdgeColorInner(colorInner);

    if (overrideScale)
      _mat.SetFloat(ScaleProp, scale);

    // Following lasts only detachDelay seconds after the last play; with the defaults of 0.1 s and
    // 30 units per second, it moves at most about 3 units.
    if (followTarget && _startTime + detachDelay > Time.time)
      transform.position = Vector2.MoveTowards(transform.position, _moveTarget, followSpeed * Time.deltaTime);
  }

  public void SetMoveTarget(Vector2 t)
  {
    _moveTarget = t;
    followTarget = true;
  }
  
  protected override void OnPlay()
  {
    // Play can come before Unity's Awake, so setup runs here, and the _awaken flag keeps it from
    // running twice.
    if(!_awaken)
      Awake();
    
    ren.enabled = true;
    _startTime = Time.time;

    // Runs before the new tween is created, so anything it halts belongs to the previous run.
    Stop();

    if (overrideColor)
      SetDissolveEdgeColor(color);
    
    if (overrideColorInner)
      SetDissolveEdgeColorInner(colorInner);
    
    if (overrideScale)
      _mat.SetFloat(ScaleProp, scale);
    
    if (scroll)
      _mat.SetVector(ScrollSpeedProp, scrollSpeed);
    
    // Without this, the material keeps its last dissolve value until the tween, possibly delayed,
    // writes its first one.
    if (startFromZero)
      SetDissolve(0f);

    // With the default duration of 0.8 s and no delay, the value goes from 0 to 1 in 0.8 s, shaped
    // by curve.
    _dissolveTween = Tween.From(0f).To(1f).In(delay).WithCurve(curve).ForTime(duration);

    if(loop)
      _dissolveTween.Loop(true);
    
    if(unscaledTime)
      _dissolveTween.UnscaledTime();

    TweenUtility.TweenFloatProperty(_mat, _dissolveTween, DissolveProp);
  }

  protected override void OnStop()
  {
    if(_dissolveTween)
      _dissolveTween.Stop();
  }

  private void SetDissolve(float s)
  {
    _mat.SetFloat(DissolveProp, s);
  }

  public void SetDissolveEdgeColor(Color c)
  {
    _mat.SetColor(EdgeColor2, c);
    _mat.SetColor(EdgeColor1, c);
  }

  public void SetDissolveEdgeColorInner(Color c)
  {
    _mat.SetColor(EdgeColor3, c);
  }
}
