/*
 * Plays one-shot animation effects by cloning. The serialized component deactivates itself in
 * Awake and serves as a template. Play instantiates a copy, marks it as the instance, optionally
 * parents it beside the template, activates it and plays the clip. The clone's Update unparents it
 * at a set frame and copies a Flippable's facing while unparented. It destroys itself at a cleanup
 * frame or when the clip ends. The template keeps only its latest clone, so the setters and
 * TryInterrupt act on that one.
 */
using UltEvents;
using UnityEngine;
using UnityEngine.Serialization;

[RequireComponent(typeof(SimpleAnimation))]
public class AdvancedAnimationEffect : MonoBehaviour
{
	[FormerlySerializedAs("doParentHere")]
	[SerializeField]
	private bool parentHereOnPlay;

	[SerializeField]
	private bool alsoKeepParentOnInterrupt;

	[SerializeField]
	private bool trackFlipAfterUnparent;

	[SerializeField]
	private int trackFlipMaxFrame;

	[SerializeField]
	private Flippable flippableParent;

	[SerializeField]
	private UltEvent onPlay;

	private SimpleAnimation _a;
	private int _interruptableUntilFrame;
	/// <summary>
	/// Frame at which the instance destroys itself; zero or less turns this check off, leaving only
	/// the end-of-clip check.
	/// </summary>
	private int _cleanupFrame = 9999;
	/// <summary>
	/// Negative means the parented instance is never unparented by frame.
	/// </summary>
	private int _unparentFrame = -1;
	private AdvancedAnimationEffect _instance;
	private bool _isInstance;
	private bool _isParented;

	private void Awake()
	{
		if (!_isInstance)
		{
			gameObject.SetActive(false);
			return;
		}

		_a = GetComponent<SimpleAnimation>();
	}

	private void Update()
    {
        if (_isParented)
        {
            if (_unparentFrame >= 0 && _a.currentFrameNumber >= _unparentFrame)
            {
                Instance_Unparent();
                _isParented = false;
            }
        }
		else if (parentHereOnPlay && trackFlipAfterUnparent && flippableParent && _a.currentFrameNumber < trackFlipMaxFrame)
        {
			// Copies the facing direction into the X scale, only after unparenting and only before
			// trackFlipMaxFrame.
			transform.localScale = transform.localScale.WithX(flippableParent.FacingDirection);
        }

		if(_cleanupFrame > 0 && _a.currentFrameNumber >= _cleanupFrame)
		{
			Instance_Cleanup();
			return;
		}

		if(_a.GetCurrentState().normalizedTime >= 1f)
		    Instance_Cleanup();
	}

    void Instance_Unparent() => transform.SetParent(null, true);

    private void Instance_Cleanup()
	{
        Destroy(gameObject);
    }

	bool Instance_Play(AnimationClip c)
    {
		onPlay.Invoke();
		return _a.PlayClip(c);
    }

	public void Instance_TryInterrupt()
    {
		// Zero means not interruptible; otherwise an interrupt destroys the instance only before
		// that frame.
		if (_interruptableUntilFrame > 0 && _a.currentFrameNumber < _interruptableUntilFrame)
			Instance_Cleanup();	
	}

	//Instance methods
	public void SetCleanupFrame(int f)
    {
		if(!_instance)
			return;

		_instance._cleanupFrame = f;
	}

	public bool Play(AnimationClip c)
    {
		GameObject go = Instantiate(this.gameObject, transform.position, Quaternion.identity);
		go.name = name + "_Instance";
		_instance = go.GetComponent<AdvancedAnimationEffect>();
		// Set before activation because the template is inactive, so the clone starts inactive
		// too, and its Awake would otherwise disable it on SetActive.
		_instance._isInstance = true;
		go.transform.localScale = transform.lossyScale;
		if (parentHereOnPlay)
		{
			// Parented beside the template, not under it, since a child of the inactive template
			// would stay inactive.
			go.transform.SetParent(transform.parent, true);
            _instance._isParented = true;
        }
		go.SetActive(true);
		return _instance.Instance_Play(c);
    }

	public void TryInterrupt()
    {
		if (!_instance)
			return;

		if (parentHereOnPlay && !alsoKeepParentOnInterrupt)
			_instance.transform.SetParent(null, true);

		_instance.Instance_TryInterrupt();
    }

	public void SetInterruptFrame(int f) => _instance._interruptableUntilFrame = f;

	public void SetUnparentFrame(int f) => _instance._unparentFrame = f;
}
