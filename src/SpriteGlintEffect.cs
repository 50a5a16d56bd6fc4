using Combat;
using UnityEngine;

/// <summary>
/// Base of the effects that tint a combatant's sprite. The tint is added on top of the sprite's own
/// colours through the "_AddedColor" property of the renderer's material; clear adds nothing.
/// </summary>
public abstract class SpriteGlintEffect : MonoBehaviour
{
    private static readonly int AddedColorProp = Shader.PropertyToID("_AddedColor");

    /// <summary>
    /// The combatant whose sprite is tinted: the nearest one up the hierarchy, found in Awake so it
    /// is there for OnEnable.
    /// </summary>
    protected Combatant combatant;

    private Material _material;

    protected virtual void Awake()
    {
        combatant = GetComponentInParent<Combatant>();
    }

    protected void SetAddedColor(Color color)
    {
        // Reading .material gives the renderer its own material, so the tint stays on this sprite.
        if (!_material)
        {
            _material = combatant.Renderer.material;
        }

        _material.SetColor(AddedColorProp, color);
    }
}
