/*
 * Spawns a copy of this effect at a position; on that copy it picks a random animator state and
 * mirrors the sprite for leftward directions.
 */
using UnityEngine;

public class AnimatedEffect : Effect
{
    [SerializeField] [Range(1, 10)] private int stateCount = 1;
    [SerializeField] private bool useFacingDirection = true;

    private Animator animator;

    public override void Play(Vector2 position, Vector2 direction, float speedMultiplier, Transform parent = null)
    {
        var instance = Instantiate(this, position, Quaternion.identity);
        instance.PlayInternal(direction, speedMultiplier);
    }

    private void PlayInternal(Vector2 direction, float speedMultiplier)
    {
        animator = GetComponent<Animator>();
        if (!animator)
            return;
        // States are named by number: with stateCount 3, Random.Range(0, 3) yields "0", "1" or
        // "2", since the int upper bound is exclusive.
        if (stateCount > 1)
            animator.Play(Random.Range(0, stateCount).ToString());
        if (useFacingDirection && direction.x < 0)
            transform.FlipX();
    }
}
