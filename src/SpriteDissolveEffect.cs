using UnityEngine;
using Zalvavia;

/// <summary>
/// A sprite appearing out of a dissolve: the "_DissolveAmount" of its renderer's material runs from 1,
/// fully dissolved, to 0, whole. Combatant instantiates it under itself as its spawn effect, hands it
/// its renderer and plays it; the effect's object is destroyed once the sprite is whole.
/// </summary>
public class SpriteDissolveEffect : EffectBase
{
    private static readonly int DissolveProp = Shader.PropertyToID("_DissolveAmount");

    [SerializeField] private SpriteRenderer ren;
    [SerializeField] private float duration = 0.8f;

    private Material _mat;
    private Tween<float> _dissolveTween;

    /// <summary>
    /// The sprite that dissolves in; serialized so a copy made by Play keeps it.
    /// </summary>
    public SpriteRenderer Renderer
    {
        get => ren;
        set => ren = value;
    }

    protected override void OnPlay()
    {
        if (_dissolveTween)
        {
            _dissolveTween.Stop();
        }

        if (!ren)
        {
            Destroy(gameObject);
            return;
        }

        // Reading .material gives the renderer its own material, so other sprites sharing the asset
        // stay whole.
        _mat = ren.material;
        _dissolveTween = Tween.From(1f).To(0f).ForTime(duration).WithType(TweenType.EaseOut).Callback(() =>
        {
            if (this)
            {
                Destroy(gameObject);
            }
        });
        _mat.TweenFloatProperty(_dissolveTween, DissolveProp);
    }

    /// <summary>
    /// Ends the effect at once: the sprite is left whole and the effect's object is destroyed.
    /// </summary>
    protected override void OnStop()
    {
        if (_dissolveTween)
        {
            _dissolveTween.Stop();
        }

        if (_mat)
        {
            _mat.SetFloat(DissolveProp, 0f);
        }

        Destroy(gameObject);
    }
}
