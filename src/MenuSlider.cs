/*
 * A Slider variant with the same selection behaviour as MenuButton. It places the SelectionUI
 * indicator, drives the optional UIButtonInteraction highlight and restores an optional default
 * image colour. Value changes are forwarded to an UltEvent only in play mode. Its enabling window
 * ends at the end of the frame in which it was enabled, rather than after a fixed delay.
 */
using System.Collections;
using UltEvents;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MenuSlider : Slider
{
    [SerializeField] private UltEvent<float> onVolumeValueChanged;
    [SerializeField] private UnityEvent onSelect;
    [SerializeField] private bool setColorOnSelected;
    [SerializeField] private Color selectedColor;
    
    public UIMenu visualSelection;

    private RectTransform _rectTransform;
    private Color _defaultColor;
    private Image _imageComponent;
    private UIButtonInteraction _interaction;
    private bool _enablingFrame;

    protected override void Awake()
    {
        base.Awake();
        _rectTransform = GetComponent<RectTransform>();
        _interaction = GetComponent<UIButtonInteraction>();
        
        // The listener is added in Awake, so it stays registered across enable and disable cycles.
        onValueChanged.AddListener(OnVolumeValueChangedDelegate);
        

        // The Image is fetched only when the flag is set. The deselect and disable paths rely on
        // the same flag before touching _imageComponent, and they assume an Image exists on the
        // object.
        if (setColorOnSelected)
        {
            _imageComponent = GetComponent<Image>();
            _defaultColor = _imageComponent.color;
        }
    }

    private void OnVolumeValueChangedDelegate(float val)
    {
        if (!Application.isPlaying)
        {
            return;
        }
        
        onVolumeValueChanged.Invoke(val);
    }

    public override void OnSelect(BaseEventData eventData)
    {
        if (!Application.isPlaying)
        {
            return;
        }
        
        if (!gameObject.activeInHierarchy)
        {
            Debug.LogError("Tried to select button " + name + ", it is not active!");
            return;
        }
        
        onSelect.Invoke();
        
        // Unlike MenuButton, the enabling flag is read at selection time. The coroutine only
        // delays the indicator call to the end of the frame.
        StartCoroutine(_enablingFrame ? InitSelectionToThis() : MoveSelectionToThis());
        
        if(_interaction)
        {
            _interaction.ShowSelected();
        }
    }

    public override void OnDeselect(BaseEventData eventData)
    {
        base.OnDeselect(eventData);
        
        if (setColorOnSelected)
        {
            _imageComponent.color = _defaultColor;
        }
        
        if(_interaction)
        {
            _interaction.ShowDeselected();
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        
        // The base disable runs even in edit mode. The colour and highlight restore only run while
        // playing.
        if (!Application.isPlaying)
        {
            return;
        }
        
        if (setColorOnSelected)
        {
            _imageComponent.color = _defaultColor;
        }
        
        if(_interaction)
            _interaction.Restore();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (!Application.isPlaying)
        {
            return;
        }
        
        // The flag is set synchronously here and cleared by the coroutine at the end of the
        // current frame.
        _enablingFrame = true;
        StartCoroutine(ToggleEnablingFrame());
    }

    private IEnumerator ToggleEnablingFrame()
    {
        yield return new WaitForEndOfFrame();
        _enablingFrame = false;
    }
    
    private IEnumerator MoveSelectionToThis()
    {
        yield return new WaitForEndOfFrame();
        SelectionUI.MoveTo(_rectTransform);
    }
    
    private IEnumerator InitSelectionToThis()
    {
        yield return new WaitForEndOfFrame();
        SelectionUI.InitToPosition(_rectTransform);
    }
}
