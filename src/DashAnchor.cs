/*
 * A barrier anchor. SendDashed tells the player's state machine and listeners that the player
 * dashed through. SendHit sends other things that touch the barrier to the current
 * DashAnchorSpawnPoint and then triggers that spawn point's teleport event.
 */
using Combat;
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;
using UltEvents;

public class DashAnchor : MonoBehaviour
{
	[FormerlySerializedAs("onTouchedPlayer")]
    [SerializeField]
    UltEvent onDashedThrough;

    [SerializeField]
    UltEvent onRecharged;

    [SerializeField]
    [ReadOnly] bool active = true;

    static GenericEffect _fxToStopIfTeleported;

    string _fxNameToStopIfTeleported = "PFX_Dash";

    void Awake()
    {
        var fx = _fxToStopIfTeleported;
    }

    public void SendDashed()
    {
        LevelManager.Player.FSMOwner.SendEvent("ANCHOR_TOUCHED");
        onDashedThrough.Invoke();
    }

    [UsedImplicitly]
    public void SendHit(GameObject objEntered)
    {
        // A dashing player with BarrierDash unlocked passes through without being sent back.
        if (objEntered.name == "Player" && LevelManager.Player.IsDashing && SkillTree.IsUnlocked("BarrierDash"))
            return;

        // Objects whose names start with ENEMY_Exploding are left alone.
        if (objEntered.name.StartsWith("ENEMY_Exploding"))
            return;

        // If no spawn point has been activated yet, falls back to any DashAnchorSpawnPoint in the
        // scene.
        if (DashAnchorSpawnPoint.current == null)
        {
            Debug.LogError("Anchor Spawn Point is null! Selecting random");
            DashAnchorSpawnPoint.current = FindObjectOfType<DashAnchorSpawnPoint>();
        }

        var combatant = objEntered.GetComponent<Combatant>();
        combatant.SetPosition(DashAnchorSpawnPoint.current.transform);

        // The player is sent into its barrier-teleport state; any other combatant is stunned for
        // 0.6 seconds instead.
        if (combatant is Fjor)
        {
            combatant.FSMOwner.SendEvent("TP_IN_BARRIER");
        }
        else
        {
            combatant.Stun(0.6f);
        }

        DashAnchorSpawnPoint.current.SendTeleported();
    }

    void Deactivate() => active = false;
	void Reactivate()
    {
        active = true;
        onRecharged.Invoke();
    }
    /// <summary>
    /// Marks the anchor inactive for one second, then reactivates it and invokes onRecharged.
    /// </summary>
    IEnumerator CoolDown()
	{
	    Deactivate();
        yield return new WaitForSeconds(1);
	    Reactivate();
	}
}
