/*
 * Publishes a spell bonus that grows with the number of distinct skills used within the last
 * `duration` seconds. Each skill use records or refreshes its timestamp by skill ID. A coroutine
 * polls every 0.2 seconds to drop expired skills and recompute `increase`.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ArtifactRampingSpellDamage : Artifact
{
    private float duration = 10;
    private float increasePerSkill = 0.3f;
    
    /// <summary>
    /// Static, so other code can read the current bonus; it starts at 1 but is reset to 0 on
    /// activation and deactivation.
    /// </summary>
    public static float increase = 1f;

    private readonly Dictionary<string, float> _skillTimePairs = new Dictionary<string, float>();
    
    protected override void OnActivate()
    {
        _skillTimePairs.Clear();
        increase = 0f;
        EventCenter.AddListener<PlayerUsedSkillEvent>(OnTriggered);
        StartCoroutine(CheckTimer());
    }

    protected override void OnDeactivate()
    {
        _skillTimePairs.Clear();
        increase = 0f;
        EventCenter.RemoveListener<PlayerUsedSkillEvent>(OnTriggered);
        StopAllCoroutines();
    }

    private void OnTriggered(PlayerUsedSkillEvent e)
    {
        // Reusing a skill only refreshes its time, so one skill twice gives 0.3 while three
        // different skills give 0.9.
        if (_skillTimePairs.ContainsKey(e.skill.ID))
        {
            _skillTimePairs[e.skill.ID] = Time.time;
        }
        else
        {
            _skillTimePairs.Add(e.skill.ID, Time.time);
        }

        increase = _skillTimePairs.Count * increasePerSkill;
    }
    
    IEnumerator CheckTimer()
    {
        // Expired keys are gathered first and removed after the loop, because changing a
        // `Dictionary` during enumeration throws.
        List<string> toRemove = new();
        while (true)
        {
            yield return new WaitForSeconds(0.2f);

            foreach (var pair in _skillTimePairs)
            {
                // A skill expires once its last use is more than 10 seconds old.
                if (pair.Value + duration < Time.time)
                {
                    toRemove.Add(pair.Key);
                }
            }

            foreach (var s in toRemove)
            {
                _skillTimePairs.Remove(s);
            }
            toRemove.Clear();

            increase = _skillTimePairs.Count * increasePerSkill;
        }
    }
}
