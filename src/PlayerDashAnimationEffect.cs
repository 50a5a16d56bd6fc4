/*
 * Picks a vertical, diagonal or horizontal dash clip from the normalized Direction. Before
 * playing, it flips, shifts and rotates this transform to match, then destroys the object one
 * second later.
 */
using UnityEngine;

[RequireComponent(typeof(SimpleAnimation))]
public class PlayerDashAnimationEffect : EffectBase
{
    [SerializeField] private AnimationClip horizontal, diagonal, vertical;
    
    private SimpleAnimation _a;

    private void Awake()
    {
        if (!_a) _a = GetComponent<SimpleAnimation>();
    }

    protected override void OnPlay()
    {
        Vector2 normDir = Direction.normalized;
        var tf = transform;

        // This branch catches mostly vertical dashes. (0, -1) lands here and is flipped upside
        // down and raised 32. (0.45, 0.89) also counts as vertical because |x| < 0.5.
        if (Mathf.Abs(normDir.x) < 0.5f && Mathf.Abs(normDir.y) > 0.7f)
        {
            if (normDir.y < 0f)
            {
                tf.position = tf.position.PlusY(32f);
                tf.localScale = tf.localScale.WithY(-1f);
            }

            _a.PlayClip(vertical);
            
        }
        else if (Mathf.Abs(normDir.x) > 0.4f && Mathf.Abs(normDir.y) > 0.4f)
        {
            if (normDir.y < 0f)
            {
                tf.position = tf.position.PlusY(32f);
                tf.localScale = tf.localScale.WithY(-1f);
            }

            if (normDir.x > 0.1f)
            {
                tf.position = tf.position.PlusX(12f);
            }
            else
            {
                tf.localScale = tf.localScale.WithX(-1f);
                tf.position = tf.position.PlusX(-12f);
            }

            // Up-right and down-left rotate +45; the other diagonals rotate -45. For example,
            // (-0.71, -0.71) is first flipped in x and y, then rotated +45.
            if (normDir.y > 0.1f && normDir.x > 0.1f || normDir.y < -0.1f && normDir.x < -0.1f)
            {
                tf.Rotate(new Vector3(0, 0, 45f));
            }
            else
            {
                tf.Rotate(new Vector3(0, 0, -45f));
            }

            _a.PlayClip(diagonal);
        }
        else
        {
            // Any x below 0.1, including zero, faces left.
            if (normDir.x < 0.1f)
            {
                tf.localScale = tf.localScale.WithX(-1f);
            }

            _a.PlayClip(horizontal);
        }
        
        Destroy(gameObject, 1f);
    }

    protected override void OnStop()
    {
        
    }
}
