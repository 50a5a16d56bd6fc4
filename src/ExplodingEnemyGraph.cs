using NodeCanvas.StateMachines;
using NodeCanvas.Tasks;
using NodeCanvas.Tasks.Actions;
using NodeCanvas.Tasks.Conditions;
using UnityEngine;

/// <summary>
/// The behaviour graph of the exploding enemy (the data its FSMOwner runs): it waits until it sees the player, runs
/// at it and, near, leaps at it (passing through characters while it flies); once the player is within its reach, or
/// a moment after the leap, it stops, flashes and shakes on its fuse, then bursts: its blast (an object spawned at its
/// centre) hits all around it, the player and the enemy itself.
/// </summary>
public static class ExplodingEnemyGraph
{
    private const float RunForce = 700;
    private const float SightRadius = 110;
    private const float ChaseDuration = 3;
    private const float LeapReach = 60;
    private const float LeapForce = .5f;
    private const float LeapDuration = .5f;

    /// <summary>How close the player must be (from the eyes) for the fuse to start.</summary>
    public const float FuseReach = 35;

    public const float FuseDuration = .6f;

    public static FSM Create(GameObject blast, GameObject eyes)
    {
        var fsm = new FSM { name = "ExplodingEnemy" };

        var idle = fsm.AddState("Idle", "Idle");
        idle.AddAction(new StopForces());

        var chase = fsm.AddState("Chase", "Patrol");
        chase.AddAction(new FaceTarget { mode = FaceTarget.FaceTargetMode.GameObject, target = { name = "Target" }, repeat = true });
        chase.AddAction(new AddForce { forceX = RunForce, forceY = 0f, relativeToFacedDirection = true, onlyIfGrounded = true });

        var leap = fsm.AddState("Leap", "Attack");
        leap.AddAction(new EnemyJump { target = { name = "Target" }, forceMulti = LeapForce });
        leap.AddAction(new ModifyCharacterCollision { ignoreCollisionWhileActive = true });

        var fuse = fsm.AddState("Fuse", "Attack");
        fuse.AddAction(new StopForces());
        fuse.AddAction(new SetSpriteColor { color = Color.red, doFlash = true, flashesPerSecond = 6, revertOnStop = true });
        fuse.AddAction(new ShakeTransform { shakeCount = 6 });

        var explode = fsm.AddState("Explode", "Attack");
        explode.AddAction(new InstantiateGameObject { agentIsOverride = true, overrideAgent = blast, target = eyes.transform });

        var spent = fsm.AddState("Spent", "Idle");
        spent.AddAction(new StopForces());

        fsm.AddTransition(idle, chase, EnemyPatrolGraph.SeesPlayer(eyes, SightRadius));
        fsm.AddTransition(chase, fuse, EnemyPatrolGraph.SeesPlayer(eyes, FuseReach));
        fsm.AddTransition(chase, leap, EnemyPatrolGraph.SeesPlayer(eyes, LeapReach));
        fsm.AddTransition(leap, fuse, EnemyPatrolGraph.SeesPlayer(eyes, FuseReach));
        fsm.AddTransition(leap, fuse, new Timeout { timeout = LeapDuration });
        fsm.AddTransition(chase, idle, new Timeout { timeout = ChaseDuration });
        fsm.AddTransition(fuse, explode, new Timeout { timeout = FuseDuration });
        fsm.AddFinishTransition(explode, spent);

        fsm.SetStartState(idle);
        return fsm;
    }
}
