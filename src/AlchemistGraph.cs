using Combat;
using NodeCanvas.Framework;
using NodeCanvas.StateMachines;
using NodeCanvas.Tasks;
using NodeCanvas.Tasks.Actions;
using NodeCanvas.Tasks.Conditions;
using ParadoxNotion;
using UnityEngine;

/// <summary>
/// The behaviour graph of the alchemist (the data its FSMOwner runs): it keeps its place, and when it sees the
/// player, while fewer than two of its summons live, it turns to the player, winds up and lobs a potion at it; where
/// the potion lands an enemy is summoned to fight for it. Then it rests before it throws again. While it waits or rests, a
/// player who rushes in on it close by makes it hop back, to a point on its own side of the player (once in a while).
/// </summary>
public static class AlchemistGraph
{
    private const float SightRadius = 160;
    private const float RestDuration = 3;
    private const int MaxSummons = 2;
    private const float RushReach = 70;
    private const float RushSpeed = 60;
    private const float RetreatDistance = 140;
    private const float RetreatDuration = .6f;
    private const float RetreatInterval = 4;

    public const float WindupDuration = .5f;

    /// <summary>The base speed of the potion, which the throw adjusts to the distance.</summary>
    public const float ThrowSpeed = 150;

    public static FSM Create(Combatant self, ProjectileBase potion)
    {
        var fsm = new FSM { name = "Alchemist" };

        var idle = fsm.AddState("Idle", "Idle");
        idle.AddAction(new StopForces());

        var windup = fsm.AddState("Windup", "Attack");
        windup.AddAction(new StopForces());
        windup.AddAction(new FaceTarget { mode = FaceTarget.FaceTargetMode.GameObject, target = { name = "Target" } });

        var toss = fsm.AddState("Throw", "Attack");
        toss.AddAction(new ShootProjectileAlchemist { sourcePosition = self.Center, target = { name = "Target" }, projectile = potion, speed = ThrowSpeed });

        var rest = fsm.AddState("Rest", "Idle");

        var retreat = fsm.AddState("Retreat", "Idle");
        retreat.AddAction(new GetClosestOffsetFromTarget { target = { name = "Target" }, xOffset = -RetreatDistance, writeYFromSelf = true, result = { name = "RetreatPoint" } });
        retreat.AddAction(new EnemyJump { targetVector = { name = "RetreatPoint" } });

        foreach (var state in new[] { idle, rest })
        {
            fsm.AddTransition(state, retreat, new ConditionList { checkMode = ConditionList.ConditionsCheckMode.AllTrueRequired }
                .AddCondition(EnemyPatrolGraph.SeesPlayer(self.Center.gameObject, RushReach))
                .AddCondition(new CheckCombatantVelocity { combatant = { name = "Target" }, direction = CheckCombatantVelocity.VelocityDirection.Inward, absValue = RushSpeed })
                .AddCondition(new CheckTimePassedSince { origin = { name = "LastRetreat" }, difference = RetreatInterval, setToCurrentIfTrue = true }));
        }
        fsm.AddTransition(idle, windup, new ConditionList { checkMode = ConditionList.ConditionsCheckMode.AllTrueRequired }
            .AddCondition(EnemyPatrolGraph.SeesPlayer(self.Center.gameObject, SightRadius))
            .AddCondition(new CheckProperty(typeof(Combatant), nameof(Combatant.SummonCount), MaxSummons, CompareMethod.LessThan)));
        fsm.AddTransition(windup, toss, new Timeout { timeout = WindupDuration });
        fsm.AddFinishTransition(toss, rest);
        fsm.AddTransition(rest, idle, new Timeout { timeout = RestDuration });
        fsm.AddTransition(retreat, idle, new Timeout { timeout = RetreatDuration });

        fsm.SetStartState(idle);
        return fsm;
    }
}
