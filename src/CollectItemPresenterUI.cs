/*
 * Presents a modal card for an important item. On ImportantItemCollectedEvent it stores the item
 * id, pushes itself onto the InputProvider handler stack, and fades in the item's icon, title and
 * description with a sound. While it holds input, the continue button closes the card once at
 * least minShowTime has passed since Show. Hide fades out, resets the Jump and PrimaryAttack
 * inputs and pops the handler. The listener added in Awake is removed in OnDestroy.
 */
using Audio;
using Zalvavia;
using Zalvavia.Input;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CollectItemPresenterUI : MonoBehaviour, IInputHandler
{
    [SerializeField]
    private CanvasGroup canvasGroup;

    [SerializeField]
    private Image iconField;
    
    [SerializeField]
    private TMP_Text titleField;

    [SerializeField]
    private TMP_Text textField;

    [SerializeField]
    private AudioEffect audioFX;
    
    /// <summary>
    /// Static and public, so every instance shares one value and other code can change it. It is
    /// applied through In(...) to both the fade and the scale tween.
    /// </summary>
    public static float ShowDelay = 0.1f;

    private float fadeInDuration = 0.3f;
    private float fadeOutDuration = 0.5f;
    private const float minShowTime = 1;

    private float _moveDistance = 5;
    
    private float _startShowTime;
    
    private Tween<float> _alphaTween;
    private Tween<float> _scaleTween;
    
    private Vector2 _startPos;
    private bool _startPosInitialized;
    
    private string _itemID;

    private void Awake()
    {
        EventCenter.AddListener<ImportantItemCollectedEvent>(OnImportantItemCollected);
        // Falls back to a CanvasGroup on the same object when none is assigned, then starts fully
        // transparent.
        if (!canvasGroup)
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }
        
        canvasGroup.alpha = 0;
    }

    private void OnDestroy()
    {
        EventCenter.RemoveListener<ImportantItemCollectedEvent>(OnImportantItemCollected);
    }

    private void OnImportantItemCollected(ImportantItemCollectedEvent e)
    {
        _itemID = e.ID;
        
        // Pushed before Show, so this handler receives input from the moment the card starts
        // appearing.
        InputProvider.PushHandler(this);
        Show();
    }

    public void OnStartedHandlingInput()
    {
        
    }

    public void OnInputUpdated(InputProvider inputProvider)
    {
        // Both conditions must hold. With _startShowTime at 10 and minShowTime at 1, a continue
        // press at 10.6 is ignored and one at 11.2 hides the card.
        if (InputProvider.ContinueJustPressed() && _startShowTime + minShowTime < Time.time)
        {
            Hide();
        }
    }

    public void OnStoppedHandlingInput()
    {
        
    }

    private void Show()
    {
        if (_alphaTween)
        {
            _alphaTween.Stop();
        }
        if (_scaleTween)
        {
            _scaleTween.Stop();
        }
        
        // Every important item is looked up as RewardKind.Misc. An unknown id logs an error and
        // returns before any field or tween changes.
        var data = ItemDatabase.GetItemData(RewardKind.Misc, _itemID);
        if (data == null)
        {
            Debug.LogError("Item not found: " + _itemID + ", type: " + RewardKind.Misc);
            return;
        }
        
        textField.text = data.Description;
        titleField.text = data.DisplayName;
        iconField.sprite = data.Icon;
        // SetNativeSize resizes the image to the sprite's own pixel size, so icons of different
        // sizes are shown unscaled.
        iconField.SetNativeSize();
        
        if (!_startPosInitialized)
        {
            _startPosInitialized = true;
            _startPos = textField.rectTransform.localPosition;
            textField.rectTransform.localPosition = _startPos;
        }
        else
        {
            textField.rectTransform.localPosition = _startPos;
        }

        _alphaTween = Tween.From(canvasGroup.alpha).To(1).ForTime(fadeInDuration).In(ShowDelay).UnscaledTime();
        _scaleTween = Tween<float>.From(1.4f).To(1f).ForTime(fadeInDuration + 0.1f).In(ShowDelay).UnscaledTime().WithType(TweenType.EaseOut);
        
        TweenUtility.TweenAlpha(canvasGroup, _alphaTween);
        TweenUtility.TweenLocalScale(canvasGroup.transform, _scaleTween);
        // Recorded when the tweens are created, so the minimum time counts from this call and
        // includes the ShowDelay wait.
        _startShowTime = Time.time;
        
        audioFX.Play();
    }

    private void Hide()
    {
        if (_alphaTween)
        {
            _alphaTween.Stop();
        }
        
        _alphaTween = Tween.From(1f).To(0).ForTime(fadeOutDuration).UnscaledTime();
        TweenUtility.TweenAlpha(canvasGroup, _alphaTween);
        
        // Both inputs are reset before PopHandler releases input from this card.
        InputProvider.Jump.SilentReset();
        InputProvider.PrimaryAttack.SilentReset();
        InputProvider.PopHandler(this);
    }
}
