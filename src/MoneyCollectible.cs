/*
 * Coin pickup that becomes collectible and attractable after short delays, flies to the player on
 * Magnet and reports its value when collected. Awake arms the collect trigger after 0.34 s and the
 * magnet trigger after 0.52–0.64 s. Magnet runs once, optionally pops the coin upward, then hands
 * it to a homing component aimed at the player. Collect waits collectDelay, raises
 * CurrencyCollectedEvent with amount, fires onCollect and destroys the coin.
 */
using System;
using System.Collections;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using UltEvents;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

public class MoneyCollectible : MonoBehaviour
{
    [SerializeField] private int amount;

    [SerializeField] private UltEvent onFly;
    [FormerlySerializedAs("onTouchedByHazardProj")] [SerializeField] private Combat.ProjectileHoming onMagnetBegin;
    
    [SerializeField] private UltEvent onCollect;

    [SerializeField] private GameObject[] toEnableOnFly;
    [SerializeField] private GameObject[] toDisableOnFly;
    [SerializeField] private GameObject magnetTrigger;
    [SerializeField] private GameObject collectTrigger;
    
    [SerializeField] private bool doRiseUpAndDelay = true;
    [SerializeField] private float collectDelay = 0.02f;
    
    [SerializeField] private Transform toDetach;

    [SerializeField] private Audio.AudioEffect collisionSound;
    
    [SerializeField] private Collider2D col;

    [SerializeField] private bool magnetOnEnable;


    /// <summary>
    /// Set by the first Magnet call and never cleared, so later calls do nothing.
    /// </summary>
    private bool _shouldMagnet;
    private Rigidbody2D _body;

    private void Awake()
    {
        _body = GetComponent<Rigidbody2D>();
        if (collectTrigger)
        {
            StartCoroutine(CollectTriggerActivate());
        }

        if (magnetTrigger)
        {
            StartCoroutine(MagnetTriggerActivate());
        }
    }

    private void OnEnable()
    {
        // OnEnable follows Awake, so _body is already set when FlyToPlayer uses it.
        if (magnetOnEnable)
        {
            Magnet();
        }
    }

    [UsedImplicitly]
    public void Collect()
    {
        StartCoroutine(CollectCor());
    }

    private IEnumerator CollectCor()
    {
        yield return new WaitForSeconds(collectDelay);
        EventCenter.Invoke(new CurrencyCollectedEvent(amount));
        // Moving toDetach to this coin's parent keeps it alive when the coin is destroyed.
        if (toDetach != null) toDetach.SetParent(transform.parent);
        onCollect.Invoke();
        Destroy(gameObject);
    }

    public void Magnet()
    {
        if (_shouldMagnet) return;
        _shouldMagnet = true;
        StartCoroutine(FlyToPlayer());
    }

    private IEnumerator CollectTriggerActivate()
    {
        yield return new WaitForSeconds(0.34f);
        collectTrigger.SetActive(true);
    }

    private IEnumerator MagnetTriggerActivate()
    {
        yield return new WaitForSeconds(Random.Range(0.52f, 0.64f));
        magnetTrigger.SetActive(true);
    }
    
    private IEnumerator FlyToPlayer()
    {
        yield return new WaitForSeconds(0.05f);
        if (doRiseUpAndDelay)
        {
            if (toDisableOnFly != null)
            {
                foreach (GameObject obj in toDisableOnFly)
                {
                    obj?.SetActive(false);
                }
            }
            if (toDisableOnFly != null)
            {
                foreach (GameObject obj in toEnableOnFly)
                {
                    obj?.SetActive(true);
                }
            }   

            _body.velocity = Vector2.zero;
            // This uses the int overload of Random.Range, so the upward impulse is a whole number
            // from 25 to 39.
            _body.AddForce(Vector2.up * Random.Range(25, 40), ForceMode2D.Impulse);
            _body.gravityScale = 0.7f;

            yield return new WaitForSeconds(Random.Range(0.1f,0.15f));
            // After the short rise, gravity is turned off so the homing motion is not pulled down.
            _body.gravityScale = 0;
            onMagnetBegin.RotationSpeed = Random.Range(50f, 200f);
            onMagnetBegin.RotationSteer.up = Random.insideUnitCircle;
        }
        
        // Disabling the collider stops collisions on the way to the player.
        if (col) col.enabled = false;
        onFly.Invoke();
        // The aim point is offset from the player's centre by x in −1..1 and y in −11..4, so coins
        // spread around it.
        onMagnetBegin.TargetOffset = new Vector2(Random.Range(-1f, 1f), Random.Range(-11f, 4f));
        onMagnetBegin.SetTarget(LevelManager.Player.Center);
        onMagnetBegin.Activate(0);
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        // A squared magnitude of 4500 means a relative speed above about 67 units per second.
        if (other.relativeVelocity.sqrMagnitude > 4500) PlayCollideFX();
    }

    private void PlayCollideFX()
    {
        if (collisionSound) collisionSound.Play();
    }
}
