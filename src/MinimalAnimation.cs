/*
 * Plays a sprite sequence frame by frame at a fixed frame duration, in scaled or unscaled time. It
 * draws on a SpriteRenderer, or on a UI Image when none is found. OnPlay sets the start frame and
 * time. Update advances whole frames by elapsed time, then either loops or finishes and fires
 * onFinished. SetSprite can run Awake early, so a play before Awake still picks the target and
 * converts the duration. Disabling the component stops the animation.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UltEvents;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class MinimalAnimation : EffectBase
{
    public bool playOnAwake;
    public Sprite[] sprites;

    [FormerlySerializedAs("msDelay")] public float frameDurationMS = 50;
    private float frameDurationS;
    public bool loop;
    [FormerlySerializedAs("OnFinished")] public UnityEvent onFinished;
    public UltEvent onPlayed;
    public bool unscaledTime;
    public bool randomizeStartFrame;
    public bool setSpriteToNullOnStop;
    public bool destroyOnComplete;
    
    private int currentSpriteIndex = -1;

    private SpriteRenderer _ren;
    private Image _img;

    private SpriteRenderer Ren => _ren ??= GetComponent<SpriteRenderer>();
    private Image Img => _img ??= GetComponent<Image>();

    private void OnValidate()
    {
        if (!_ren) _ren = GetComponent<SpriteRenderer>();
        if (!_img) _img = GetComponent<Image>();
    }

    #region MonoBehaviour hooks
    private bool renInsteadOfImg;
    private bool shouldAnimate;
    
    private bool awakened;
    
    private void Awake()
    {
        // SetSprite may already have run Awake, and this guard keeps it from running twice.
        if (awakened)
        {
            return;
        }

        awakened = true;
        
        // For example, 50 ms becomes 0.05 s.
        frameDurationS = frameDurationMS / 1000;
        
        if (Ren)
        {
            renInsteadOfImg = true;
        }
        
        if (playOnAwake)
        {
            Play();
        }
    }

    private void OnEnable()
    {
        // Re-enabling after OnDisable stopped the animation restarts it. Right after Awake has
        // started playing, this call is skipped.
        if (!shouldAnimate && playOnAwake)
        {
            Play();
        }
    }
    
    #endregion

    #region No Instance Base Hooks


    protected override void OnPlay()
    {
        lastFrameStartedTime = unscaledTime ? Time.unscaledTime : Time.time;
        // The integer Random.Range excludes its maximum, so the index stays within the array. With
        // zero sprites, play returns before animating.
        currentSpriteIndex = randomizeStartFrame ? Random.Range(0, sprites.Length) : 0;
        
        if (sprites.Length == 0)
        {
            return;
        }
        
        SetSprite(sprites[currentSpriteIndex]);
        shouldAnimate = true;
        
        onPlayed.Invoke();
    }

    protected override void OnStop()
    {
        shouldAnimate = false;

        if (setSpriteToNullOnStop)
        {
            // This clears the SpriteRenderer when one is found, otherwise the Image.
            if (Ren)
            {
                Ren.sprite = null;
            }
            else
            {
                Img.sprite = null;
            }
        }
    }

    private void OnDisable()
    {
        OnStop();
    }
    
    #endregion

    private float lastFrameStartedTime = -1;
    
    private void Update()
    {
        // Catches up several frames after a long frame. With 0.05 s frames and 0.12 s elapsed, two
        // frames advance and 0.02 s carries over. Time builds on lastFrameStartedTime rather than
        // the current time, so playback keeps its pace.
        while (shouldAnimate && lastFrameStartedTime + frameDurationS < (unscaledTime ? Time.unscaledTime : Time.time))
        {
            lastFrameStartedTime += frameDurationS;
            currentSpriteIndex++;
            
            if (Finished)
            {
                onFinished.Invoke();
                if (!loop)
                {
                    shouldAnimate = false;

                    if (destroyOnComplete)
                    {
                        Destroy(gameObject);
                        return;
                    }

                    // Only a SpriteRenderer target is cleared here.
                    if (renInsteadOfImg && setSpriteToNullOnStop)
                    {
                        SetSprite(null);
                    }

                    break;
                }
                // A loop restarts at frame 0 and breaks, dropping any remaining catch-up frames
                // for this Update.
                currentSpriteIndex = 0;
                SetSprite(sprites[0]);
                break;
            }
            else
            {
                SetSprite(sprites[currentSpriteIndex]);
            }
        }
    }

    private void SetSprite(Sprite s)
    {
        if (!awakened)
        {
            Awake();
        }
        
        if (renInsteadOfImg)
        {
            Ren.sprite = s;
        }
        else
        {
            Img.sprite = s;
        }
    }

    /// <summary>
    /// True once the index passes the last sprite; for 4 sprites, that is index 4.
    /// </summary>
    private bool Finished => currentSpriteIndex > sprites.Length - 1;
}
