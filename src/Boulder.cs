/*
 * Moves a boulder in response to hits and damages objects tagged BoulderTarget on contact. OnHit
 * turns a hit into an impulse. FixedUpdate then slows slow sideways drift so the boulder settles.
 */
using Combat;
using UnityEngine;

public class Boulder : MonoBehaviour
{
    #region Cached Components
    Rigidbody2D body;
    #endregion
    [SerializeField]
    float yForceMultiplier;
    [SerializeField]
    float xForceMultiplier;
    [SerializeField]
    float baseYforce;
    [SerializeField]
    float torquePower;
    [SerializeField]
    float stopPoint;
    [SerializeField]
    Hit hit;
    [SerializeField]
    float stopFactor = .95f;
	void Awake()
	{
        body = GetComponent<Rigidbody2D>();
	}

    public void OnContact(GameObject o)
    {
        if(o.CompareTag("BoulderTarget"))
        {
            hit.Apply(transform,transform, o.GetComponent<HitResponder>());
        }
    }
    public void OnHit(Hit hit)
    {
        // A knockback y above 200 counts as heavy. Heavy hits launch straight up, scaled by
        // yForceMultiplier. Other hits push sideways in the hit's direction, scaled by damage,
        // with a fixed baseYforce upward.
        bool isHeavyHit = hit.knockback.y > 200f;
        var knockDirectionAndForce = isHeavyHit ?
                                    new Vector2(0f, yForceMultiplier * hit.knockback.y) :
                                    new Vector2(xForceMultiplier * hit.damage * hit.XDirection,baseYforce);   
        // Vertical speed is zeroed and horizontal speed halved before the impulse, so the push
        // does not stack on a fall or an earlier hit.
        body.velocity = new Vector2(body.velocity.x / 2f, 0);
        body.AddForce(knockDirectionAndForce, ForceMode2D.Impulse);

        if (isHeavyHit)
        {
            // Heavy hits add no spin.
            return;
        }
        body.AddTorque(torquePower * -hit.XDirection, ForceMode2D.Impulse);
    }
    void FixedUpdate()
    {
        // Once horizontal speed is under stopPoint but not yet about zero, it is multiplied by
        // stopFactor each physics step. With .95, a speed of 10 drops to about 3.6 after 20 steps.
        if(!body.velocity.x.Approximately(0f) && Mathf.Abs(body.velocity.x) < stopPoint)
        {
            body.velocity = body.velocity.WithX(body.velocity.x * stopFactor);
        }
    }
}
