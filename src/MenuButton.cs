/*
 * Extends Button for menus with sounds, a shared selection indicator (SelectionUI), an optional
 * UIButtonInteraction highlight, colour dimming when not interactable, and replaceable text.
 * OnEnable opens a 0.1 s real-time window marked by _enablingFrame. A selection that lands inside
 * this window snaps the indicator into place; later selections animate it with MoveTo. Each
 * selection also raises a ButtonSelectedEvent through EventCenter.
 */
using System.Collections;
using Zalvavia;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Localization.Components;
using UnityEngine.UI;

public class MenuButton : Button
{
    private RectTransform _rectTransform;

    protected Color DefaultColor = Color.white;
    [SerializeField] protected Color _inactiveColor = new Color(1f, 1f, 1f, 0.5f);
    [SerializeField] private UnityEvent onSelect;

    [SerializeField] private Audio.AudioEffect submitSound;
    [SerializeField] private Audio.AudioEffect selectSound;

    [SerializeField] private Color selectedColor;

    private Color _defaultOutlineColor;
    private Color _overrideColor;
    private bool _doOverrideColor;
    private Outline _outline;
    /// <summary>
    /// This flag is true only during the short window after enabling; DecideInitOrMoveSelection
    /// reads it.
    /// </summary>
    private bool _enablingFrame;

    [SerializeField] protected Image _imageComponent;
    [SerializeField] protected TMP_Text _tmpTextComponent;
    private LocalizeStringEvent _localizeStringEvent;
    private UIButtonInteraction _interaction;

    public UnityEvent OnSelected => onSelect;

    public string CustomData
    {
        get; 
        set; 
    }

    protected override void Awake()
    {
        base.Awake();
        _rectTransform = GetComponent<RectTransform>();
        _outline = GetComponent<Outline>();
        _interaction = GetComponent<UIButtonInteraction>();
        _localizeStringEvent = GetComponent<LocalizeStringEvent>();

        // If no Image is assigned, the one on the same object is used. Without any Image, the
        // method returns early, so DefaultColor and the outline default stay at their initial
        // values.
        if (!_imageComponent)
        {
            _imageComponent = GetComponent<Image>();
        }
        
        if(!_imageComponent) return;
        
        DefaultColor = _imageComponent.color;
        
        if (_outline)
        {
            _defaultOutlineColor = _outline.effectColor;
        }
    }

    public override void OnSelect(BaseEventData eventData)
    {
        if (!Application.isPlaying)
        {
            return;
        }
        
        if (!gameObject.activeInHierarchy)
        {
           Debug.LogError("Tried to select button " + name + ", it is not active!", gameObject);
            return;
        }
 
        onSelect.Invoke();
        
        // The indicator decision is deferred by a coroutine, so it reads _enablingFrame after a
        // short real-time delay rather than at the moment of selection.
        StartCoroutine(DecideInitOrMoveSelection());
        
        if (selectSound)
        {
           selectSound.Play();
        }
        
        EventCenter.Invoke(new ButtonSelectedEvent(this));
        
        if(_interaction)
        {
            _interaction.ShowSelected();
        }
    }

    public override void OnDeselect(BaseEventData eventData)
    {
        base.OnDeselect(eventData);
        
        if(_interaction)
        {
            _interaction.ShowDeselected();
        }
    }

    public void SetInteractable(bool value)
    {
        interactable = value;
        UpdateColor();
    }

    public void SetInactiveColor(Color c)
    {
        _inactiveColor = c;
    }
    
    protected override void OnDisable()
    {
        // The flag is cleared here because deactivating the object stops the coroutine that would
        // otherwise clear it.
        _enablingFrame = false;
        
        base.OnDisable();
        
        if(_interaction)
            _interaction.Restore();
    }

    protected override void OnEnable()
    {
        // The window coroutine starts before base.OnEnable, so any selection triggered during
        // enabling already sees the flag set.
        StartCoroutine(ToggleEnablingFrame());
        base.OnEnable();
    }

    public override void OnSubmit(BaseEventData eventData)
    {
        if (!Application.isPlaying)
        {
            return;
        }
        
        if (!gameObject.activeInHierarchy)
        {
            LogErrorInactive();
            return;
        }
        
        base.OnSubmit(eventData);
        
        if (submitSound)
        {
            submitSound.Play();
        }
    }

    public void SetTextIfAvailable(string text)
    {
        // The LocalizeStringEvent is disabled so localisation does not later overwrite the text
        // set manually.
        if (_localizeStringEvent)
        {
            _localizeStringEvent.enabled = false;
        }
        
        if (_tmpTextComponent)
        {
           _tmpTextComponent.text = text;
        }
    }

    /// <summary>
    /// Once set, the override colour stays in force: UpdateColor reapplies it every time, and
    /// nothing shown here clears _doOverrideColor.
    /// </summary>
    protected void SetOverrideTextColor(Color c)
    {
        if (_tmpTextComponent)
        {
            _doOverrideColor = true;
            _overrideColor = c;
            _tmpTextComponent.color = _overrideColor;
        }
    }

    /// <summary>
    /// When interactable, the image gets its default colour, the text gets full alpha and the
    /// outline gets its default colour. When not, the image and outline get _inactiveColor and the
    /// text alpha drops to 0.5.
    /// </summary>
    protected virtual void UpdateColor()
    {
        if (interactable)
        {
            if (_imageComponent)
            {
                _imageComponent.color = DefaultColor;
            }

            if (_tmpTextComponent)
            {
                _tmpTextComponent.color = _tmpTextComponent.color.WithA(1f);
            }

            if (_outline)
            {
                _outline.effectColor = _defaultOutlineColor;
            }
        }
        else
        {
            if (_imageComponent)
            {
                _imageComponent.color = _inactiveColor;
            }

            if (_tmpTextComponent)
            {
                _tmpTextComponent.color = _tmpTextComponent.color.WithA(.5f);
            }

            if (_outline)
            {
                _outline.effectColor = _inactiveColor;
            }
        }
        
        // This runs last, so an override colour also replaces the 0.5 alpha dimming.
        // _doOverrideColor is only ever set when _tmpTextComponent exists.
        if(_doOverrideColor){
            _tmpTextComponent.color = _overrideColor;
        }
    }

    private IEnumerator DecideInitOrMoveSelection()
    {
        // Even this tiny real-time wait delays the check to at least a later frame.
        yield return new WaitForSecondsRealtime(.0001f);
        
        if (_enablingFrame)
        {
            SelectionUI.InitToPosition(_rectTransform);
        }
        else
        {
            SelectionUI.MoveTo(_rectTransform);
        }
    }
    
    private IEnumerator ToggleEnablingFrame()
    {
        _enablingFrame = true;
        yield return new WaitForSecondsRealtime(.1f);
        _enablingFrame = false;
    }
    
    private void LogErrorInactive()
    {
        bool isItem = this is ItemUI;
        // For ItemUI buttons the message adds the item's display name, which helps locate the
        // faulty item.
        Debug.LogError("Tried to send event to button " + name + ", but it's not active! " + (isItem ? "Item \"" + ((ItemUI)this).Data.DisplayName + "\"" : "Not an Item."));
    }
}
