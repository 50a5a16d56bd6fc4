/*
 * Feeds a water shader per-object values. It gives the sprite its own material, sets the caustic
 * colour at start, and before each render while visible sets the symmetry line height, camera
 * position and scroll speed. In play mode, visibility callbacks also raise and lower a static
 * count shared by every instance.
 */
using UnityEngine;

public class WaterMaterialUpdater : MonoBehaviour
{
    SpriteRenderer _renderer;

    Transform _cam;

    Material _material;

    [SerializeField] float _yOffset;
    [SerializeField] float _yOffsetCam;

    /// <summary>
    /// Shader property IDs are looked up once as static ints, so per-frame Set calls avoid string
    /// lookups.
    /// </summary>
    static readonly int camPosProp = Shader.PropertyToID("_CameraPos");
    static readonly int symHeightProp = Shader.PropertyToID("_SymmetryLineHeight");
    static readonly int speedProp = Shader.PropertyToID("_ScrollSpeed");
    static readonly int causticColorProp = Shader.PropertyToID("_CausticColor");
    
    [ColorUsage(false), SerializeField] Color _causticColor = Color.white;
    [Range(-4, 4)] [SerializeField] float _speed = -2.2f;

    void UpdateCaustic()
    {
        _material.SetColor(causticColorProp, _causticColor);
    }

    /// <summary>
    /// Shared across all instances. Outside code can read it, but only this class changes it.
    /// </summary>
    public static int MirrorMaterialsVisible { get; private set; }

    bool _isVisible;

   
    /// <summary>
    /// Visibility is ignored outside play mode, so editor views do not change the count.
    /// </summary>
    void OnBecameVisible()
    {
        if (!Application.isPlaying)
            return;
        _isVisible = true;
        MirrorMaterialsVisible++;
    }

    void OnBecameInvisible()
    {
        
        if (!Application.isPlaying)
            return;
        _isVisible = false;
        MirrorMaterialsVisible--;
    }

    void Start()
    {
        _isVisible = false;
        MirrorMaterialsVisible = 0;
        Init();
        InstantiateMaterial();
        _material.SetColor(causticColorProp, _causticColor);
    }

    void Init()
    {
        if (!_renderer)
            _renderer = GetComponent<SpriteRenderer>();

        // Needs a camera tagged MainCamera. Camera.main is null otherwise, and .transform throws.
        if (!_cam)
            _cam = Camera.main.transform;

        // In edit mode the shared material is used directly. In play mode the renderer gets its
        // own copy, so changes do not touch other users of the material.
        if (!Application.isPlaying)
        {
            _material = _renderer.sharedMaterial;
        }
        else
        {
           
            InstantiateMaterial();
            
        }
    }

    void InstantiateMaterial()
    {
        _material = new Material(_renderer.material);
        _renderer.material = _material;
    }

    /// <summary>
    /// _isVisible is only set in play mode, so properties are never pushed in edit mode.
    /// </summary>
    void OnWillRenderObject()
    {
        if (_isVisible)
        {
            SetProperties();
        }
    }

    public void SetProperties()
    {
        // For example, a bounds height of 2 at y 106 gives (2 + 106) / 108 = 1, before _yOffset is
        // added.
        float symmetryLineHeight = (_renderer.bounds.size.y + transform.position.y) / 108;

        _material.SetFloat(symHeightProp, symmetryLineHeight + _yOffset);
        _material.SetVector(camPosProp, _cam.position.PlusY(_yOffsetCam));
        _material.SetFloat(speedProp, _speed);
    }
}
