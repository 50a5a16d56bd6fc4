/*
 * Shows one health point as full or empty, with damage and heal overlays and a poison tint.
 * _isFull guards every transition, so repeated calls do nothing and events fire once per change.
 * SetDamaged and SetHealed switch the overlay, then delegate to SetAsEmpty or SetAsFull.
 * InitAsFull first sets the opposite flag, so the chosen setter always runs.
 */
using UltEvents;
using UnityEngine;
using UnityEngine.UI;

public class PlayerHealthPointUI : MonoBehaviour
{
    [SerializeField] private Image img;
    [SerializeField] private Image glowImg;
    [SerializeField] private Image healImg;
    [SerializeField] private Image dmgImg;
    [SerializeField] private Sprite fullSprite;
    [SerializeField] private Sprite emptySprite;
    
    [SerializeField] private MinimalAnimation baseAnim;

    /// <summary>
    /// These are RGB values with alpha at its default of 1.
    /// </summary>
    private readonly Color _normalGlowColor = new Color(0.35f, 0,0);
    private readonly Color _poisonedGlowColor = new Color(0f, 0.3f, 0.07f);
    
    public UltEvent onSetAsEmpty;
    public UltEvent onSetAsFull;
    public UltEvent onHeal;
    public UltEvent onDamage;
    
    private bool _isFull; 

    public void InitAsFull(bool full)
    {
        if (full)
        {
            // The flag is set to the opposite state so SetAsFull's guard lets the change through.
            _isFull = false;
            SetAsFull();
        }
        else
        {
            _isFull = true;
            SetAsEmpty();
        }
    }

    #region Health State
    
    public void SetAsFull()
    {
        if (_isFull) return;
        
        _isFull = true;
        img.sprite = fullSprite;
        // The base animation plays only while the point is full and stops when it empties.
        baseAnim.Play();
        
        onSetAsFull.Invoke();
    }
    
    public void SetAsEmpty()
    {
        if (!_isFull) return;        
            
        _isFull = false;
        baseAnim.Stop();
        img.sprite = emptySprite;
        
        onSetAsEmpty.Invoke();
    }

    #endregion

    public void SetDamaged()
    {
        // Damage applies only to a full point; an empty one gets no overlay and no event.
        if (!_isFull) return;

        healImg.gameObject.SetActive(false);
        dmgImg.gameObject.SetActive(true);
                
        SetAsEmpty();
        
        onDamage.Invoke();
    }
    
    public void SetHealed()
    {
        // Healing applies only to an empty point.
        if (_isFull) return;
        
        dmgImg.gameObject.SetActive(false);
        healImg.gameObject.SetActive(true);
                
        SetAsFull();
        
        onHeal.Invoke();
    }
    
    public void SetAsPoisoned()
    {
        // Set shader uniform
        img.material.SetInt(ReplaceColorOn, 1);
        // The poisoned state sets the shader flag to 1 and a green glow; SetAsNormal reverses
        // both.
        glowImg.color = _poisonedGlowColor;
    }
    
    public void SetAsNormal()
    {
        // Change shader uniform
        img.material.SetInt(ReplaceColorOn, 0);
        glowImg.color = _normalGlowColor;
    }

    #region Shader Keys Cache
    
    /// <summary>
    /// The property ID is looked up once per type rather than by name on each call.
    /// </summary>
    private static readonly int ReplaceColorOn = Shader.PropertyToID("_ReplaceColor_ON");
    
    #endregion
}
