/*
 * Sends a bird flying away from a center point after a short random delay, with an effect and a
 * fly animation. It speeds up twice, then destroys itself five seconds after takeoff.
 */
using System.Collections;
using UnityEngine;

public class Bird : MonoBehaviour
{
    [SerializeField]
    Transform center;

    [SerializeField]
    Rigidbody2D body;

    [SerializeField]
    AnimationClip flyAnim;

    [SerializeField]
    SimpleAnimation anim;

    [SerializeField]
    GenericEffect fxOnFly;

    const float maxDelay = .3f;

    const float speed = 150f;

    public void Fly()
    {
        StartCoroutine(FlyAfterDelay());
    }

	private IEnumerator FlyAfterDelay()
	{
		// A random wait of up to maxDelay means several birds told to fly together leave at
		// different moments.
		yield return new WaitForSeconds(Random.Range(0f, maxDelay));

        body.velocity = (transform.position - center.position).normalized * speed;
        // Turns the sprite toward the flight direction. Mathf.Sign returns 1 for zero, so a
        // straight-up launch faces right.
        transform.localScale = transform.localScale.WithX(Mathf.Sign(body.velocity.x));

        fxOnFly.Play();
        anim.PlayClip(flyAnim);

        // Two 20% boosts one second apart: 150 becomes 180, then 216.
        yield return new WaitForSeconds(1f);
        body.velocity *= 1.2f;
        yield return new WaitForSeconds(1f);
        body.velocity *= 1.2f;

        yield return new WaitForSeconds(3f);
        Destroy(gameObject);
	}
}
