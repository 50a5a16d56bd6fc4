/*
 * Spawns coin pickups worth a requested total, splitting it into 15-, 5- and 1-value prefabs and
 * releasing them one at a time from a coroutine on the singleton instance. Each public entry point
 * chooses a force multiplier, and DropCor works out the coin mix and the delay between coins. Each
 * coin is placed at a random point within the radius and given a random impulse scaled by that
 * multiplier. The magnet variant also starts each coin flying to the player as soon as it is
 * pushed.
 */
using System;
using System.Collections;
using Combat;
using UnityEngine;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

public class DropSpawner : Singleton<DropSpawner>
{
    /// <summary>
    /// Base impulse range: Push picks x and y inside these bounds, then scales them componentwise
    /// by the caller's multiplier.
    /// </summary>
    private const float minForceX = -5;
    private const float maxForceX = 30;
    private const float minForceY = 15;
    private const float maxForceY = 40;

    [SerializeField] private Rigidbody2D money1;
    [SerializeField] private Rigidbody2D money5;
    [SerializeField] private Rigidbody2D money15;
    [FormerlySerializedAs("spawnFX")] [SerializeField] private Audio.AudioEffect spawnSound;
    
    
    private const float _maxDamageFactor = 15f;

    public static void DropMoneyAndMagnet(int count, Vector2 pos, float randomizeRadius = 2)
    {
        if (count <= 0) return;
        Instance.DropInternal(count, pos, new Vector2(Random.Range(-1.75f, 1.75f), 2.75f), randomizeRadius, false, true);
    }
    
    public static void DropMoney(int count, Vector2 pos, float randomizeRadius = 2, bool playSpawnAudio = false)
    {
        if (count <= 0) return;
        Instance.DropInternal(count, pos, new Vector2(Random.Range(-1.75f, 1.75f), 2.75f), randomizeRadius, playSpawnAudio);
    }

    public static void DropMoney(int count, Vector2 pos, Hit hit, float randomizeRadius = 2f)
    {
        if (count <= 0) return;
        // Damage is capped at 15, so the multiplier runs from 1 up to about 1.68; damage 11 gives
        // 1.5, and the x part is also multiplied by hit.XDirection.
        float forceMagnitude = 1 + Mathf.Min(hit.damage, _maxDamageFactor) / 22;
        Vector2 forceMulti = new(forceMagnitude * hit.XDirection, forceMagnitude);
        Instance.DropInternal(count, pos, forceMulti, randomizeRadius);
    }

    private void DropInternal(int count, Vector2 pos, Vector2 forceMulti, float randomizeRadius, bool playSpawnAudio = false, bool autoMagnet = false)
    {
        // The coroutine runs on the singleton, so the drop continues or stops with that object
        // rather than with the caller.
        StartCoroutine(DropCor(count, pos, forceMulti, randomizeRadius, playSpawnAudio, autoMagnet));
    }
    
    private IEnumerator DropCor(int count, Vector2 pos, Vector2 forceMulti, float randomizeRadius, bool playSpawnAudio = false, bool autoMagnet = false)
    {
        Rigidbody2D toDrop = null;

        int spawn15 = 0;
        int spawn5 = 0;
        int spawn1 = 0;

        int countTemp = count;

        // Only totals of 40 or more use 15-coins. Example: count 100 gets factor 0.42, and (int)42
        // / 15 gives 2 fifteens, leaving 70.
        if (count > 39)
        {
            float CalculateFactor(int count)
            {
                return count switch
                {
                    > 199 => 0.58f,
                    > 149 => 0.46f,
                    > 79 => 0.42f,
                    _ => 0.38f
                };
            }

            float factor = CalculateFactor(count);
            spawn15 = (int)(count * factor) / 15;
            countTemp = count - spawn15 * 15;
        }
        
        // Dividing by 6 but subtracting 5 per five-coin keeps the total value equal to count and
        // leaves more 1-coins: 70 gives 11 fives and 15 ones, so a drop of 100 is 28 coins.
        spawn5 = countTemp / 6;
        spawn1 = countTemp - spawn5 * 5;
        int spawnAll = spawn1 + spawn5 + spawn15;

        // Larger drops are spaced further apart: under 15 coins wait 0.015 s, 15 to 49 wait 0.03
        // s, and 50 or more wait 0.05 s.
        float spawnDelay = 0.015f;
        if (spawnAll >= 15)
        {
            spawnDelay = 0.03f;
            if (spawnAll >= 50)
            {
                spawnDelay = 0.05f;
            }
        }

        void PushInternal()
        {
            Push(SpawnInRadius(toDrop, pos, randomizeRadius), forceMulti, autoMagnet);
        }

        for (int i = 0; i < spawnAll; i++)
        {
            // A 15 is taken on a random roll while any remain, or once ones and fives are used up;
            // fives likewise become forced when ones run out. This way exactly spawnAll coins of
            // the planned mix are dropped.
            if ((spawn15 > 0 && SystemRandom.Range(0, 4) == 0) || spawn1 <= 0 && spawn5 <= 0)
            {
                spawn15--;
                toDrop = money15;
                PushInternal();
            }
            else if (spawn5 > 0 && SystemRandom.Range(0, 5) == 0 || spawn1 <= 0)
            {
                spawn5--;
                toDrop = money5;
                PushInternal();
            }
            else
            {
                spawn1--;
                toDrop = money1;
                PushInternal();
            }

            if (playSpawnAudio)
            {
                spawnSound.Play();
            }

            yield return new WaitForSeconds(spawnDelay);
        }
    }

    private static Rigidbody2D SpawnInRadius(Rigidbody2D prefab, Vector2 position, float randomizeRadius)
    {
        Vector2 randomOffset = Random.insideUnitCircle * randomizeRadius;
        return Instantiate(prefab, position + randomOffset, Quaternion.identity);
    }

    private void Push(Rigidbody2D drop, Vector2 forceMulti, bool autoMagnet)
    {
        Vector2 force = new(SystemRandom.Range(minForceX, maxForceX), SystemRandom.Range(minForceY, maxForceY));
        force.Scale(forceMulti);
        
        drop.AddForce(force, ForceMode2D.Impulse);
        if (autoMagnet)
        {
            // The dropped prefab must carry a MoneyCollectible, or this lookup returns null.
            drop.GetComponent<MoneyCollectible>().Magnet();
        }
    }
}
