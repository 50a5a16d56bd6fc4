using System.Collections.Generic;
using NodeCanvas.StateMachines;
using NodeCanvas.Tasks;
using NodeCanvas.Tasks.Actions;
using UnityEngine;

/// <summary>
/// The behaviour graph of an ambush (the data the FSMOwner on its fight runs): once the player comes within sight of
/// its eyes, it starts its wave and toggles the gates shut behind the player; when the wave's enemies are dead, it
/// toggles them open again.
/// </summary>
public static class AmbushGraph
{
    public static FSM Create(FightWave wave, List<Gate> gates, GameObject eyes, float sightRadius, int kills)
    {
        var fsm = new FSM { name = "Ambush" };

        var wait = fsm.AddState("Wait", "Idle");

        var fight = fsm.AddState("Fight", "Fight");
        fight.AddAction(new StartWave { wave = { value = wave } });
        fight.AddAction(new ToggleGate { gate = { value = gates } });

        var cleared = fsm.AddState("Cleared", "Idle");
        cleared.AddAction(new ToggleGate { gate = { value = gates } });

        fsm.AddTransition(wait, fight, EnemyPatrolGraph.SeesPlayer(eyes, sightRadius));
        fsm.AddTransition(fight, cleared, new CheckWaveKillCount { wave = { value = wave }, sufficientCount = kills });

        fsm.SetStartState(wait);
        return fsm;
    }
}
