using Combat;
using NodeCanvas.Framework;
using NodeCanvas.StateMachines;
using NodeCanvas.Tasks;
using NodeCanvas.Tasks.Actions;
using NodeCanvas.Tasks.Conditions;
using ParadoxNotion;
using UnityEngine;

/// <summary>
/// The behaviour graph of the tracker, a boss (the data its FSMOwner runs). It waits until it sees the player, then
/// takes the player as its target and marks its arena's wall. Then, round after round, it phases and teleports to a
/// random spot away from the player, calls a blast down on the player (a beam from its centre, the blast a moment
/// later) as it plays its cast, sends a shockwave along the floor each way, pulls the player towards it, summons an
/// enemy between itself and the player while it has none, spawns blades over its arena one after another, raises a
/// spike at the farther wall, and sends a projectile to a spot away from the player, teleporting there when it
/// arrives; then it rests.
/// </summary>
public static class TrackerGraph
{
    private const float SightRadius = 200;
    private const float InitDuration = .5f;
    private const float CastDuration = .5f;
    private const float BlastRecovery = .5f;
    private const float VacuumDuration = 1.2f;
    private const float BladesDuration = 1.6f;
    private const float RestDuration = 1.5f;

    /// <summary>The event ProjectedTeleport sends once its projectile has reached the spot.</summary>
    public const string ReadyToTeleport = "ReadyToTeleport";

    /// <summary>What the boss's moves spawn, and the parts of it they use.</summary>
    public class Parts
    {
        public GameObject wallMark, wallSpike, blast, blade;
        public LightningStrikeEffect beam;
        public Transform shockwave;
        public ProjectileBase teleportProjectile;
        public Combatant summon;
        public Collider2D vacuumArea;
        public PushCharacterTowards vacuumPusher;
        public GenericEffect dashFX;
        public AdvancedAnimationEffect castAnimation;
        public AnimationClip castClip;
    }

    public static FSM Create(Combatant self, Parts parts)
    {
        var fsm = new FSM { name = "Tracker" };
        var target = new BBParameter<Transform> { name = "Target" };

        var wait = fsm.AddState("Wait", "Idle");
        wait.AddAction(new StopForces());

        var init = fsm.AddState("Init", "Idle");
        init.AddAction(new ExecuteFunction(typeof(Combatant), nameof(Combatant.TrySetTargetToPlayer)));
        init.AddAction(new ArenaBossInit { customWallObjectPrefab = parts.wallMark, leftCustomObjectSaveAs = { name = "LeftMark" }, rightCustomObjectSaveAs = { name = "RightMark" } });

        var teleport = fsm.AddState("Teleport", "Attack");
        teleport.AddAction(new ApplyPhasing { applyForSeconds = true, seconds = .3f });
        teleport.AddAction(new RandomTeleport { writeTpPos = { name = "TeleportPoint" } });

        var blast = fsm.AddState("Blast", "Attack");
        blast.AddAction(new FaceTarget { mode = FaceTarget.FaceTargetMode.GameObject, target = { name = "Target" } });
        blast.AddAction(new PlayAnimation { agentIsOverride = true, overrideAgent = parts.castAnimation.gameObject, clip = parts.castClip });
        blast.AddAction(new SpawnBlast { blast = parts.blast, beam = parts.beam, target = target, castOrigin = self.Center });

        var recover = fsm.AddState("Recover", "Idle");

        var shockwave = fsm.AddState("Shockwave", "Attack");
        shockwave.AddAction(new SpawnShockwave { hitDealer = self, shockwave = parts.shockwave });
        shockwave.AddAction(new SpawnShockwave { hitDealer = self, shockwave = parts.shockwave, invertDirection = true });

        var vacuum = fsm.AddState("Vacuum", "Attack");
        var filter = new ContactFilter2D();
        filter.SetLayerMask(LayerMask.GetMask("Player"));
        vacuum.AddAction(new VacuumCombatants { areaOfEffect = parts.vacuumArea, pusher = parts.vacuumPusher, filter = filter, maxCount = 4 });

        var summon = fsm.AddState("Summon", "Attack");
        summon.AddAction(new GetClosestOffsetFromTarget { target = { name = "Target" }, xOffset = 60, writeYFromSelf = true, result = { name = "BeyondTarget" } });
        summon.AddAction(new LerpVector2 { v1 = { name = "TeleportPoint" }, v2 = { name = "BeyondTarget" }, factor = .5f, result = { name = "SummonPoint" } });
        summon.AddAction(new SpawnEnemy { enemyPrefab = parts.summon, targetPos = { name = "SummonPoint" } });

        var blades = fsm.AddState("Blades", "Attack");
        blades.AddAction(new TrackerDashSpawnBlade { height = 90, prefab = parts.blade, dashFX = parts.dashFX, timeBetweenSpawns = .4f, spawnCount = 3 });

        var wall = fsm.AddState("Wall", "Attack");
        wall.AddAction(new StopFX { overrideAgent = parts.dashFX.gameObject });
        wall.AddAction(new InstantiateAtFarthestWall { prefab = parts.wallSpike, saveAsLeft = { name = "LeftSpike" }, saveAsRight = { name = "RightSpike" }, flipInstanceTowardCenter = true });

        var projected = fsm.AddState("ProjectedTeleport", "Attack");
        projected.AddAction(new ProjectedTeleport { projectile = parts.teleportProjectile, writeTpPos = { name = "TeleportPoint" } });

        var arrive = fsm.AddState("Arrive", "Attack");
        arrive.AddAction(new ExecuteFunction(typeof(Combatant), nameof(Combatant.SetPosition), new BBParameter<Vector2> { name = "TeleportPoint" }));
        arrive.AddAction(new FaceTarget { mode = FaceTarget.FaceTargetMode.GameObject, target = { name = "Target" } });

        var rest = fsm.AddState("Rest", "Idle");
        rest.AddAction(new StopForces());

        fsm.AddTransition(wait, init, EnemyPatrolGraph.SeesPlayer(self.Center.gameObject, SightRadius));
        fsm.AddTransition(init, teleport, new Timeout { timeout = InitDuration });
        fsm.AddFinishTransition(teleport, blast);
        fsm.AddTransition(blast, recover, new Timeout { timeout = CastDuration });
        fsm.AddTransition(recover, shockwave, new Timeout { timeout = BlastRecovery });
        fsm.AddFinishTransition(shockwave, vacuum);
        fsm.AddTransition(vacuum, summon, new ConditionList { checkMode = ConditionList.ConditionsCheckMode.AllTrueRequired }
            .AddCondition(new Timeout { timeout = VacuumDuration })
            .AddCondition(new CheckProperty(typeof(Combatant), nameof(Combatant.SummonCount), 0, CompareMethod.EqualTo)));
        fsm.AddTransition(vacuum, blades, new Timeout { timeout = VacuumDuration });
        fsm.AddFinishTransition(summon, blades);
        fsm.AddTransition(blades, wall, new Timeout { timeout = BladesDuration });
        fsm.AddFinishTransition(wall, projected);
        fsm.AddTransition(projected, arrive, new CheckEvent { eventName = ReadyToTeleport });
        fsm.AddFinishTransition(arrive, rest);
        fsm.AddTransition(rest, teleport, new Timeout { timeout = RestDuration });

        fsm.SetStartState(wait);
        return fsm;
    }
}
