/*
 * Handles a physics debris object. It counts hard impacts, can point along its velocity and
 * eventually freezes and fades away. When its speed stays under 10 for 3 seconds in a trial, or 10
 * seconds otherwise, it becomes static, disables itself and fades out before being destroyed. A
 * LevelGeometryChangedEvent while frozen makes it dynamic again. After 30 seconds of enabled time
 * it destroys itself.
 */
using Zalvavia;
using UnityEngine;
using UltEvents;

[RequireComponent(typeof(Rigidbody2D))]
public class PhysicsParticle : MonoBehaviour
{
    [SerializeField]
    int destroyCollisionCount;

    [SerializeField]
    bool rotateToDirection;

    [SerializeField]
    UltEvent onCollide;

    [SerializeField]
    SpriteRenderer _renOverride;

    SpriteRenderer _ren;
    /// <summary>
    /// Uses the inspector override if set; otherwise it fetches and caches this object's
    /// SpriteRenderer on first use.
    /// </summary>
    SpriteRenderer ren => _renOverride ? _renOverride : _ren ?? (_ren = GetComponent<SpriteRenderer>());

    Rigidbody2D _body;

    Rigidbody2D body => _body ?? (_body = GetComponent<Rigidbody2D>());

    int _collisionsCount;

    float _timeStationary;

    bool _becameStationary;

    /// <summary>
    /// A squared value, so 100 means a speed of 10.
    /// </summary>
    const float velocityThresholdSqr = 100f;

    float staticCheckDuration => TrialGroup.CurrentRunning ? 3f : 10f;

	private void OnCollisionEnter2D(Collision2D other)
	{
        if (_becameStationary)
            return;

		// Only impacts with a squared relative speed above 8000 count, a speed of about 89.4.
		if(other.relativeVelocity.sqrMagnitude > 80f * 100f)
        {
            onCollide.Invoke();

            _collisionsCount++;
            // A destroyCollisionCount of zero or less means impacts never destroy it.
            if (destroyCollisionCount > 0 && _collisionsCount >= destroyCollisionCount)
                Destroy(gameObject);
        }
	}

	const float maxTimeAlive = 30f;
    float _timeAlive;

	private void Update()
	{
        if (_timeAlive > maxTimeAlive) return;
            
        var dt = Time.deltaTime;
        _timeAlive += dt;

        // Stops a running fade before destroying the object here.
        if(_timeAlive > maxTimeAlive)
        {
            if (_fadeOutTween)
                _fadeOutTween.Stop();

            DestroySelf();
            return;
        }

        if (_becameStationary)
            return;

		if (rotateToDirection)
           transform.up = body.velocity;

        // Any frame at or above the threshold resets the timer, so the slow time must be
        // continuous.
        if (body.velocity.sqrMagnitude < velocityThresholdSqr)
        {
            _timeStationary += dt;

            if (_timeStationary >= staticCheckDuration)
            {
                MakeStaticAndFadeOut();
                return;
            }
        }
        else
        {
            _timeStationary = 0f;
        }
    }

    public void Launch(Vector2 force) => body.AddForce(force, ForceMode2D.Impulse);

    /// <summary>
    /// Returns the body to dynamic and re-enables Update, so the stationary check starts over.
    /// </summary>
    void AwakenPhysics(LevelGeometryChangedEvent a)
    {
        if (!body)
            return;

        body.bodyType = RigidbodyType2D.Dynamic;
        _becameStationary = false;
        _timeStationary = 0f;

        enabled = true;
    }

    /// <summary>
    /// 3 seconds in a trial, otherwise a random 8 to 10 seconds before the fade starts.
    /// </summary>
    float fadeOutDelay => TrialGroup.CurrentRunning ? 3f : UnityEngine.Random.Range(8f, 10f);

    Tween<float> _fadeOutTween;

    void MakeStaticAndFadeOut()
    {
        body.bodyType = RigidbodyType2D.Static;
        _becameStationary = true;
        // Setting enabled false runs OnDisable, which removes the wake listener. That is why the
        // listener is added after this line.
        enabled = false;

        //a level change may occur where our position is now
        //inside an intangible object so we may need to revert
        //back to dynamic
        EventCenter.AddListenerOnce<LevelGeometryChangedEvent>(AwakenPhysics);

        if (!ren)
            return;

        if (_fadeOutTween)
            _fadeOutTween.Stop();

        // Fades alpha from its current value to 0 over 3 seconds after fadeOutDelay, then calls
        // DestroySelf.
        _fadeOutTween = Tween.From(ren.color.a).To(0f).WithType(TweenType.EaseIn).In(fadeOutDelay).ForTime(3f).Callback(DestroySelf);
        ren.TweenAlpha(_fadeOutTween);
    }

    void DestroySelf()
    {
        if (gameObject != null)
            Destroy(gameObject);
    }

    private void OnDisable()
    {
        EventCenter.RemoveListener<LevelGeometryChangedEvent>(AwakenPhysics);
    }
}
