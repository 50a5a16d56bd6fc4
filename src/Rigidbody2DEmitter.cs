/*
 * Launches rigidbodies with impulse forces. The first Emit clones a prefab count times at the
 * emitter, each with a random base force scaled by a multiplier, and it can skip the call by
 * chance or replace count. The hit-based Emit derives that multiplier from damage and direction.
 * EmitCorpse shows corpseGroup, or a fresh copy of it when reusable, detaches it, and pushes and
 * spins every rigidbody gathered in _corpseRBs.
 */
using System;
using System.Collections.Generic;
using Combat;
using UnityEngine;
using Random = UnityEngine.Random;

public class Rigidbody2DEmitter : MonoBehaviour
{
    [SerializeField] [MinMaxRange(-100, 100)]
    MinMaxRange baseForceX;
    [SerializeField] [MinMaxRange(-100, 100)]
    MinMaxRange baseForceY;
    [SerializeField] float maxDamageFactor = 14;
    [SerializeField] Transform corpseGroup;
    [SerializeField] [Range(0, 1)]
    float emissionChance = 1;

    /// <summary>
    /// Bodies pushed by EmitCorpse, first filled in Awake from corpseGroup's direct children.
    /// </summary>
    List<Rigidbody2D> _corpseRBs = new();

    /// <summary>
    /// Source of a hit when EmitCorpse receives none.
    /// </summary>
    [SerializeField] Combatant lookForLastHitReceived;
    [SerializeField] bool overrideCount;
    [SerializeField] int overrideCountMin = 1, overrideCountMax = 1;
    [SerializeField] bool reusable;

    void Awake()
    {
        if (!corpseGroup)
            return;

        foreach (var child in corpseGroup.transform.GetAllDirectChildren())
        {
            _corpseRBs.Add(child.GetComponent<Rigidbody2D>());
        }
    }

    public void Emit(Rigidbody2D bodyPrefab, Vector2 multiplier, int count = 1)
    {
        System.Random rand = new System.Random();

        // With emissionChance 0.3 the call returns whenever the roll is 0.3 or higher.
        if (emissionChance < 1 && rand.NextDouble() >= emissionChance)
            return;

        if (overrideCount)
            count = rand.Next(overrideCountMin, overrideCountMax + 1);

        for (int i = 0; i < count; i++)
        {
            Vector2 force = new Vector2(baseForceX.GetRandomValue(), baseForceY.GetRandomValue());
            // Component-wise scaling of the random base force.
            force.Scale(multiplier);
            var rb = Instantiate(bodyPrefab, transform.position, Quaternion.identity);
            rb.AddForce(force, ForceMode2D.Impulse);
        }
    }

    public void Emit(Hit hit, Rigidbody2D bodyPrefab, int count = 1)
    {
        float intensity;
        Vector2 forceVector;
        if (hit)
        {
            // Damage 10 gives 1.1 + 10/25 = 1.5, and damage is capped at maxDamageFactor, so 14
            // gives 1.66.
            intensity = 1.1f + Mathf.Min(hit.damage, maxDamageFactor) / 25;
            forceVector = new Vector2(intensity * hit.XDirection, intensity);
        }
        else
        {
            // Without a hit, a random strength and a random horizontal lean in [-1, 1] are used.
            intensity = 1.1f + Random.Range(1, maxDamageFactor) / 25;
            forceVector = new Vector2(intensity * Random.Range(-1f, 1f), intensity);
        }

        Emit(bodyPrefab, forceVector, count);
    }

    public void EditorPreview()
    {
        if (Application.isPlaying)
            EmitCorpse(null);
    }

    public void EmitCorpse(Hit hit)
    {
        if (!hit && lookForLastHitReceived)
        {
            hit = lookForLastHitReceived.LastHitReceived;
        }

        float intensity;
        Vector2 forceVector;
        intensity = 1.75f;
        if (hit)
        {
            // Damage 12 gives 1.75 + 12/24 = 2.25.
            intensity += Mathf.Min(hit.damage, maxDamageFactor) / 24;
        }

        forceVector = new Vector2(intensity, intensity);
        // Without a hit the x factor stays positive.
        if (hit)
            forceVector = forceVector.MulX(hit.XDirection);

        // A reusable emitter clones the group on every call, while otherwise the scene's own group
        // is used.
        Transform corpseGroupInstance = reusable ? Instantiate(corpseGroup, transform.position, Quaternion.identity) : corpseGroup;

        if (reusable)
            foreach (var child in corpseGroupInstance.transform.GetAllDirectChildren())
            {
                _corpseRBs.Add(child.GetComponent<Rigidbody2D>());
            }

        corpseGroupInstance.gameObject.SetActive(true);
        // Detached so the pieces stop following the emitter.
        corpseGroupInstance.SetParent(null);

        foreach (var rb in _corpseRBs)
        {
            Vector2 force = new Vector2(baseForceX.GetRandomValue(), baseForceY.GetRandomValue());
            force.PlusX(forceVector.x);
            force.Scale(forceVector);

            // Hazard hits replace horizontal force with a random value within ±rangeEnd. Other
            // hits add knockback turned by XDirection, for example knockback (50, 26) facing +1
            // adds x in [2, 3.85] and y in [1.53, 2].
            if (hit)
                if (hit.Faction == Faction.Hazards)
                    force.x =  Random.Range(-baseForceX.rangeEnd, baseForceX.rangeEnd);
                else
                {
                    var k = hit.knockback.WithX( hit.knockback.x * hit.XDirection);
                    force += new Vector2(Random.Range(k.x / 25, k.x / 13), Random.Range(k.y / 17, k.y / 13));
                }

            rb.AddForce(force, ForceMode2D.Impulse);

            // Spin grows with horizontal force and has a random sign.
            var torque = Random.Range(-force.x, force.x);
            rb.AddTorque(torque, ForceMode2D.Impulse);
        }
    }
}
