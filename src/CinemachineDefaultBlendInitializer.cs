/*
 * Holds back the CinemachineBrain's default blend after load. The blend time is 0 for the first
 * 0.4 s and 0.2 until 0.6 s. After that the configured value is restored and the component
 * disables itself. In PrologueTown without the PrologueStartScenario flag it changes nothing.
 */
using System;
using Cinemachine;
using UnityEngine;

public class CinemachineDefaultBlendInitializer : MonoBehaviour
{
    private CinemachineBrain _brain;
    private float _timeSinceAwake, _blendDuration;

    void Awake()
    {
        if (LevelManager.ActiveSceneID.Equals("PrologueTown", StringComparison.OrdinalIgnoreCase) && !PlayerProfile.HasWorldFlag("PrologueStartScenario"))
            return;

        _brain = GetComponent<CinemachineBrain>();
        _blendDuration = _brain.m_DefaultBlend.m_Time;
        _brain.m_DefaultBlend.m_Time = 0f;
        _timeSinceAwake = 0f;
    }

    void Update()
    {
        // Repeats Awake's check, so the component disables itself before touching the brain, which
        // Awake left unset.
        if(LevelManager.ActiveSceneID.Equals("PrologueTown", StringComparison.OrdinalIgnoreCase) && !PlayerProfile.HasWorldFlag("PrologueStartScenario"))
        {
            enabled = false;
            return;
        }

        if (_timeSinceAwake < 0.4f)
            _brain.m_DefaultBlend.m_Time = 0f;

        if (_timeSinceAwake < 0.6f && _timeSinceAwake > 0.4f)
            _brain.m_DefaultBlend.m_Time = 0.2f;
        else if (_timeSinceAwake > 0.6f)
        {
            _brain.m_DefaultBlend.m_Time = _blendDuration;
            enabled = false;
        }
            

        _timeSinceAwake += Time.deltaTime;
    }
}
