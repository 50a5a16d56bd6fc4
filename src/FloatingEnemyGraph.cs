using System.Collections.Generic;
using Combat;
using NodeCanvas.Framework;
using NodeCanvas.StateMachines;
using NodeCanvas.Tasks;
using NodeCanvas.Tasks.Actions;
using NodeCanvas.Tasks.Conditions;
using UnityEngine;

/// <summary>
/// The behaviour graph of the floating enemy (the data its FSMOwner runs): it hovers where it is placed, its gravity
/// off; when it sees the player it turns its gun to it and aims, a ray from its centre that must stay on the player
/// for a while; then it shoots its projectile at a point near the player (picked anew each frame while it aims),
/// rests, and aims again. When it dies its gravity comes back and it falls.
/// </summary>
public static class FloatingEnemyGraph
{
    private const float SightRadius = 160;
    private const float AimGiveUpDuration = 4;
    private const float RestDuration = 1.5f;

    /// <summary>Seconds the aiming ray must stay on the player before the shot, and the blink before it leaves.</summary>
    public const float AimDuration = .4f, FinalDelay = .2f;

    public const float ShotSpeed = 160;

    /// <summary>The event the aim sends once it has the player.</summary>
    public const string FireEvent = "Fire";

    public static FSM Create(Combatant self, ProjectileBase shot, GameObject ray, Transform gun)
    {
        var fsm = new FSM { name = "FloatingEnemy" };
        GameObject eyes = self.Center.gameObject;

        var hover = fsm.AddState("Hover", "Idle");
        hover.AddAction(new CharacterDisableGravity { restoreOnEnd = false });

        var aim = fsm.AddState("Aim", "Attack");
        aim.AddAction(new RotateTowards2D { agentIsOverride = true, overrideAgent = gun.gameObject, target = { name = "Target" }, rotationSpeed = 6 });
        aim.AddAction(new GetRandomPointInCircle { center = { name = "Target" }, radius = 6, saveResult = { name = "ShotPoint" }, repeat = true });
        aim.AddAction(new Aim
        {
            source = self.Center, target = { name = "Target" }, aimDuration = AimDuration, finalDelay = FinalDelay,
            targetMask = LayerMask.GetMask("Player"), obstaclesMask = LayerMask.GetMask("Default", "FG"),
            distance = SightRadius, rotationSpeed = 3, eventOnSuccess = FireEvent, rayPrefab = ray
        });

        var shoot = fsm.AddState("Shoot", "Attack");
        shoot.AddAction(new ShootProjectile
        {
            sourcePosition = self.Center, projectile = shot, snapAngle = 0, offsetFromTarget = Vector2.zero,
            targetDirection = { useBlackboard = true }, targetVector = { name = "ShotPoint" }, overrideProjectileSpeed = ShotSpeed
        });

        var rest = fsm.AddState("Rest", "Idle");

        var fall = fsm.AddState("Fall", "Dead");
        fall.AddAction(new CharacterRestoreGravity());

        var selfOnly = new List<Combatant> { self };
        foreach (var state in new[] { hover, aim, shoot, rest })
        {
            fsm.AddTransition(state, fall, new CheckCombatantDead { combatants = selfOnly });
        }
        fsm.AddTransition(hover, aim, EnemyPatrolGraph.SeesPlayer(eyes, SightRadius));
        fsm.AddTransition(aim, shoot, new CheckEvent { eventName = FireEvent });
        fsm.AddTransition(aim, hover, new Timeout { timeout = AimGiveUpDuration });
        fsm.AddFinishTransition(shoot, rest);
        fsm.AddTransition(rest, hover, new Timeout { timeout = RestDuration });

        fsm.SetStartState(hover);
        return fsm;
    }
}
