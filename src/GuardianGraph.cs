using Combat;
using NodeCanvas.Framework;
using NodeCanvas.StateMachines;
using NodeCanvas.Tasks;
using NodeCanvas.Tasks.Actions;
using NodeCanvas.Tasks.Conditions;
using ParadoxNotion;
using UnityEngine;

/// <summary>
/// The behaviour graph of the catacomb guardian (the data its FSMOwner runs): it stands guard ("Idle") facing the
/// way it faces until the player comes within its reach; then it turns to the player, winds up under super armor and
/// strikes (rearing up, its facing locked), and stands in its "Delay" before it guards again. In its Idle and Delay states CatacombGuardian parries
/// a swing from the side it faces, so only a swing from behind hurts it there (or one while it winds up). Below half
/// health, once it has stood guard a second with no player in its reach, it holds up its guard for a while and
/// parries from every side, its shadow spread wider.
/// </summary>
public static class GuardianGraph
{
    private const float GuardDuration = 1;
    private const float DelayDuration = 1;
    private const float HeldGuardDuration = 1.5f;

    /// <summary>How close the player must be (from the eyes) for the guardian to strike.</summary>
    public const float StrikeReach = 40;

    public const float WindupDuration = .5f;

    public static FSM Create(Combatant self, AreaOfEffect attack, GameObject eyes, SpriteRenderer shadow)
    {
        var fsm = new FSM { name = "Guardian" };

        var idle = fsm.AddState("Idle", "Idle");
        idle.AddAction(new StopForces());

        var windup = fsm.AddState("Windup", "Attack");
        windup.AddAction(new StopForces());
        windup.AddAction(new FaceTarget { mode = FaceTarget.FaceTargetMode.GameObject, target = { name = "Target" } });
        windup.AddAction(new FlipLock());
        windup.AddAction(new ApplySuperArmor());
        windup.AddAction(new ModifyCharacterBox { offset = new Vector2(0, 22), size = new Vector2(28, 44), restoreOnStop = true });

        var strike = fsm.AddState("Attack", "Attack");
        strike.AddAction(new SpawnAreaOfEffect { areaOfEffect = attack, flipToFacing = true });

        var delay = fsm.AddState("Delay", "Delay");
        delay.AddAction(new StopForces());

        var guard = fsm.AddState("Guard", "Guard");
        guard.AddAction(new StopForces());
        guard.AddAction(new AnticipateBlock { continious = true });
        guard.AddAction(new ModifyCharacterShadow { agentIsOverride = true, overrideAgent = shadow.gameObject, posOffset = new Vector2(0, -1), sizeChange = new Vector2(6, 0), restoreOnStop = true });

        fsm.AddTransition(idle, windup, EnemyPatrolGraph.SeesPlayer(eyes, StrikeReach));
        fsm.AddTransition(idle, guard, new ConditionList { checkMode = ConditionList.ConditionsCheckMode.AllTrueRequired }
            .AddCondition(new Timeout { timeout = GuardDuration })
            .AddCondition(new CheckHPPercentage { valueA = self, checkType = CompareMethod.LessThan, valueB = .5f }));
        fsm.AddTransition(windup, strike, new Timeout { timeout = WindupDuration });
        fsm.AddFinishTransition(strike, delay);
        fsm.AddTransition(delay, idle, new Timeout { timeout = DelayDuration });
        fsm.AddTransition(guard, idle, new Timeout { timeout = HeldGuardDuration });

        fsm.SetStartState(idle);
        return fsm;
    }
}
