using Combat;
using NodeCanvas.Framework;
using NodeCanvas.StateMachines;
using NodeCanvas.Tasks;
using NodeCanvas.Tasks.Actions;
using NodeCanvas.Tasks.Conditions;
using UnityEngine;

/// <summary>
/// The behaviour graph of a plain walking enemy (the data its FSMOwner runs): it walks one way and then the
/// other, turning at walls; when it sees the player close by, or its Combatant has a target (as the code that spawns
/// or aggroes it sets), it walks up to it, and once the player is within
/// its reach it stops, turns to it, winds up and strikes with its area of effect, then rests before walking on.
/// It looks from its eyes (an object above its feet, so that the floor it stands on does not block its sight);
/// the seen player is kept in the blackboard variable "Target".
/// </summary>
public static class EnemyPatrolGraph
{
    private const float WalkForce = 600;
    private const float WalkDuration = 2;
    private const float SightRadius = 70;
    private const float ChaseDuration = 2;
    private const float RestDuration = 1;

    /// <summary>How close the player must be (from the eyes) for the strike to reach it.</summary>
    public const float StrikeReach = 40;

    /// <summary>Seconds the enemy stands still, facing the player, before the strike comes.</summary>
    public const float WindupDuration = .4f;

    public static FSM Create(AreaOfEffect attack, GameObject eyes)
    {
        var fsm = new FSM { name = "EnemyPatrol" };

        var right = Walk(fsm, "PatrolRight", 1);
        var left = Walk(fsm, "PatrolLeft", -1);

        var chase = fsm.AddState("Chase", "Patrol");
        chase.AddAction(new FaceTarget { mode = FaceTarget.FaceTargetMode.GameObject, target = { name = "Target" }, repeat = true });
        chase.AddAction(new AddForce { forceX = WalkForce, forceY = 0f, relativeToFacedDirection = true, onlyIfGrounded = true });

        var windup = fsm.AddState("Windup", "Attack");
        windup.AddAction(new StopForces());
        windup.AddAction(new FaceTarget { mode = FaceTarget.FaceTargetMode.GameObject, target = { name = "Target" } });

        var strike = fsm.AddState("Attack", "Attack");
        strike.AddAction(new SpawnAreaOfEffect { areaOfEffect = attack, flipToFacing = true });

        var rest = fsm.AddState("Rest", "Rest");
        rest.AddAction(new StopForces());

        foreach (var (walk, other) in new[] { (right, left), (left, right) })
        {
            fsm.AddTransition(walk, chase, new ConditionList { checkMode = ConditionList.ConditionsCheckMode.AnyTrueSuffice }
                .AddCondition(SeesPlayer(eyes, SightRadius))
                .AddCondition(new CheckProperty(typeof(Combatant), nameof(Combatant.Target), null, ParadoxNotion.CompareMethod.NotEqualTo)));
            fsm.AddTransition(walk, other, new ConditionList { checkMode = ConditionList.ConditionsCheckMode.AnyTrueSuffice }
                .AddCondition(new Timeout { timeout = WalkDuration })
                .AddCondition(new CheckIfWallNearby { side = CheckIfWallNearby.Side.Front, raycastDistance = 20 }));
        }
        fsm.AddTransition(chase, windup, SeesPlayer(eyes, StrikeReach));
        fsm.AddTransition(chase, right, new Timeout { timeout = ChaseDuration });
        fsm.AddTransition(windup, strike, new Timeout { timeout = WindupDuration });
        fsm.AddFinishTransition(strike, rest);
        fsm.AddTransition(rest, right, new Timeout { timeout = RestDuration });

        fsm.SetStartState(right);
        return fsm;
    }

    private static ActionState Walk(FSM fsm, string name, int direction)
    {
        var state = fsm.AddState(name, "Patrol");
        state.AddAction(new FaceTarget { mode = FaceTarget.FaceTargetMode.Direction, direction = direction });
        state.AddAction(new AddForce { forceX = WalkForce, forceY = 0f, relativeToFacedDirection = true, onlyIfGrounded = true });
        return state;
    }

    internal static ConditionTask SeesPlayer(GameObject eyes, float radius)
    {
        return new CheckLineOfSight
        {
            agentIsOverride = true,
            overrideAgent = eyes,
            targetIsPlayer = true,
            targetObject = { name = "Target" },
            maxRadius = radius,
            detectableLayers = (LayerMask)LayerMask.GetMask("Player"),
            obstacles = (LayerMask)LayerMask.GetMask("Default", "FG")
        };
    }
}
