using Combat;
using NodeCanvas.Framework;
using NodeCanvas.StateMachines;
using NodeCanvas.Tasks;
using NodeCanvas.Tasks.Actions;
using NodeCanvas.Tasks.Conditions;
using ParadoxNotion;
using Zalvavia.Input;
using Zalvavia.Physics;

/// <summary>
/// The player's behaviour graph (the data the player's FSMOwner runs): standing and running, jumping, falling,
/// clinging to a wall and jumping off it, swinging the weapon, blocking and dashing, over the player tasks. State
/// tags are the PlayerStateGroup names.
/// </summary>
public static class PlayerGraph
{
    public const int RunSpeed = 130;
    private const float WallJumpPush = 160;

    /// <summary>Seconds a swing lasts; its hit area detects for the whole swing.</summary>
    public const float AttackDuration = .3f;

    /// <summary>
    /// The blackboard variables of the swing's animation: the player's AdvancedAnimationEffect object and its clip.
    /// </summary>
    public const string SlashAnimation = "SlashAnimation", SlashClip = "SlashClip";

    /// <summary>Seconds from the block press during which a strike is perfectly blocked.</summary>
    public const float PerfectBlockWindow = .15f;

    /// <summary>The dash: a push along the faced direction, with gravity off, for its duration.</summary>
    public const float DashForce = 500, DashDuration = .2f;

    /// <summary>The speed of a climb up a climb area.</summary>
    public const float ClimbSpeed = 80;

    /// <summary>
    /// Builds the graph over the input axes it reads and the swing effect whose play and stop turn the weapon's
    /// hit area on and off.
    /// </summary>
    public static FSM Create(VirtualAxis horizontal, VirtualAxis vertical, VirtualAxis jump,
        VirtualAxis attack, VirtualAxis block, VirtualAxis dash, GenericEffect swing)
    {
        var fsm = new FSM { name = "Player" };

        var ground = fsm.AddState("Ground", nameof(PlayerStateGroup.Grounded));
        ground.AddAction(Move());

        var jumping = fsm.AddState("Jump", nameof(PlayerStateGroup.Jumping));
        jumping.AddAction(new PlayerJump());
        jumping.AddAction(Move());

        var fall = fsm.AddState("Fall", nameof(PlayerStateGroup.Aerial));
        fall.AddAction(Move());

        var cling = fsm.AddState("WallCling", nameof(PlayerStateGroup.Aerial));
        cling.AddAction(new PlayerSetWallCling());
        cling.AddAction(new CharacterDampGravity());
        cling.AddAction(Stand());

        var wallJump = fsm.AddState("WallJump", nameof(PlayerStateGroup.Jumping));
        wallJump.AddAction(new AddForce
        {
            forceX = -WallJumpPush, forceY = 0f, relativeToFacedDirection = true, once = true
        });
        wallJump.AddAction(new PlayerJump { wallJumpUp = true, isWallClimb = true });

        var swingState = fsm.AddState("Attack", nameof(PlayerStateGroup.Action));
        swingState.AddAction(new PlayerFaceInput());
        swingState.AddAction(Stand());
        swingState.AddAction(new PlayerCatchupMelee());
        swingState.AddAction(new ExecuteFunction(typeof(Fjor), nameof(Fjor.SendAttackedEvent)));
        swingState.AddAction(new PlayFX { overrideAgent = swing.gameObject, isContiniousAndStopOnActionEnd = true });
        swingState.AddAction(new PlayAnimation
        {
            agentIsOverride = true, overrideAgent = new BBParameter<UnityEngine.GameObject> { name = SlashAnimation },
            clip = new BBParameter<UnityEngine.AnimationClip> { name = SlashClip },
        });

        var perfectBlock = fsm.AddState("PerfectBlock", nameof(PlayerStateGroup.Action));
        perfectBlock.AddAction(new PlayerFaceInput());
        perfectBlock.AddAction(Stand());
        perfectBlock.AddAction(new AnticipatePerfectBlock());
        perfectBlock.AddAction(new AnticipateNormalBlock());

        var blocking = fsm.AddState("Block", nameof(PlayerStateGroup.Action));
        blocking.AddAction(Stand());
        blocking.AddAction(new AnticipateNormalBlock());

        var dashing = fsm.AddState("Dash", nameof(PlayerStateGroup.Action));
        dashing.AddAction(new ExecuteFunction(typeof(PlayerDashStat), nameof(PlayerDashStat.SpendDash), 1));
        dashing.AddAction(new SetProperty(typeof(Fjor), nameof(Fjor.IsDashing), true));
        dashing.AddAction(new PlayerFaceInput());
        dashing.AddAction(new CharacterDisableGravity());
        dashing.AddAction(Stand());
        dashing.AddAction(new AddForce { forceX = DashForce, forceY = 0f, relativeToFacedDirection = true, once = true });

        var dashEnd = fsm.AddState("DashEnd", nameof(PlayerStateGroup.Action));
        dashEnd.AddAction(new StopForces { stopY = false });
        dashEnd.AddAction(new SetProperty(typeof(Fjor), nameof(Fjor.IsDashing), false));

        fsm.AddTransition(ground, swingState, Press(attack));
        fsm.AddTransition(ground, perfectBlock, All(
            new CheckProperty(typeof(Interactor), nameof(Interactor.IsInteractableInRange), false), Press(block)));
        fsm.AddTransition(ground, dashing, Dash(dash));
        fsm.AddTransition(ground, jumping, Press(jump));
        fsm.AddTransition(ground, fall, Grounded(false));

        fsm.AddTransition(jumping, ground, All(new Timeout { timeout = .1f }, Grounded(true)));
        fsm.AddTransition(jumping, cling, All(new Timeout { timeout = .1f }, TowardWall(horizontal)));
        fsm.AddTransition(jumping, swingState, Press(attack));

        fsm.AddTransition(fall, ground, Grounded(true));
        fsm.AddTransition(fall, swingState, Press(attack));
        fsm.AddTransition(fall, cling, TowardWall(horizontal));

        fsm.AddTransition(cling, ground, Grounded(true));
        fsm.AddTransition(cling, wallJump, Press(jump));
        fsm.AddTransition(cling, fall, new ConditionList { checkMode = ConditionList.ConditionsCheckMode.AnyTrueSuffice }
            .AddCondition(new CheckProperty(typeof(Fjor), nameof(Fjor.WallClinging), false))
            .AddCondition(new CheckInputValue { axis = vertical, value = 0f, checkType = CompareMethod.LessThan }));

        fsm.AddTransition(wallJump, ground, All(new Timeout { timeout = .1f }, Grounded(true)));
        fsm.AddTransition(wallJump, cling, All(new Timeout { timeout = .2f }, TowardWall(horizontal)));

        fsm.AddTransition(swingState, ground, new Timeout { timeout = AttackDuration });

        // The interactive block tutorial sends FORCE_BLOCK at the first block press after its prompt.
        fsm.AddTransition(ground, perfectBlock, new CheckEvent { eventName = "FORCE_BLOCK" });
        fsm.AddTransition(perfectBlock, blocking, new Timeout { timeout = PerfectBlockWindow });
        fsm.AddTransition(blocking, ground, Released(block));

        fsm.AddTransition(dashing, dashEnd, new Timeout { timeout = DashDuration });
        fsm.AddFinishTransition(dashEnd, fall);

        // The jump in mid-air once DoubleJump has raised Fjor.MaxJumps to 2: the ground gives it back, and it is
        // the second jump (JumpsLeft 0) that InitiateJump and ProcessJump tell apart.
        ground.AddAction(new SetProperty(typeof(Fjor), nameof(Fjor.JumpsLeft), 1));
        var doubleJump = fsm.AddState("DoubleJump", nameof(PlayerStateGroup.Jumping));
        doubleJump.AddAction(new SetProperty(typeof(Fjor), nameof(Fjor.JumpsLeft), 0));
        doubleJump.AddAction(new PlayerJump());
        doubleJump.AddAction(Move());
        fsm.AddTransition(jumping, doubleJump, AirJump(jump));
        fsm.AddTransition(fall, doubleJump, AirJump(jump));
        fsm.AddTransition(doubleJump, ground, All(new Timeout { timeout = .1f }, Grounded(true)));
        fsm.AddTransition(doubleJump, cling, All(new Timeout { timeout = .1f }, TowardWall(horizontal)));

        // Travel: TP_OUT takes the player out of any state; it stands still until TP_IN says it has arrived.
        var tpOut = fsm.AddState("TP_OUT", nameof(PlayerStateGroup.Priority));
        tpOut.AddAction(new SetProperty(typeof(Fjor), nameof(Fjor.TP_IN), false));
        tpOut.AddAction(Stand());
        foreach (var state in new FSMState[] { ground, jumping, fall, cling, wallJump, swingState, perfectBlock, blocking, dashing, dashEnd, doubleJump })
        {
            fsm.AddTransition(state, tpOut, new CheckEvent { eventName = "TP_OUT" });
        }
        fsm.AddTransition(tpOut, fall, new CheckProperty(typeof(Fjor), nameof(Fjor.TP_IN), true));

        // Climbing: in a ClimbArea (which sets Fjor.Climbable) up held lifts the player with gravity off, until up
        // is let go or the area is left at its top.
        var climb = fsm.AddState("Climb", nameof(PlayerStateGroup.Aerial));
        climb.AddAction(new CharacterDisableGravity());
        climb.AddAction(Stand());
        climb.AddAction(new AddForce { forceX = 0f, forceY = ClimbSpeed, once = true });
        fsm.AddTransition(ground, climb, Climb(vertical, true));
        fsm.AddTransition(fall, climb, Climb(vertical, true));
        fsm.AddTransition(climb, fall, Climb(vertical, false));
        fsm.AddTransition(climb, tpOut, new CheckEvent { eventName = "TP_OUT" });

        fsm.SetStartState(ground);
        return fsm;
    }

    // ---------------------------------------------------------------- spells

    /// <summary>Seconds a cast holds the player before it returns to the ground state.</summary>
    public const float CastDuration = .4f;

    /// <summary>
    /// What the spells' states use: a spell's axis (InputProvider binds it to Skill 1 or Skill 2 from the profile's
    /// skill slots) and its Skill object (null when the skill tree lacks it) by spell ID, the player's center, and
    /// the objects the spells spawn.
    /// </summary>
    public class SpellParts
    {
        public System.Func<string, VirtualAxis> axis;
        public System.Func<string, Skill> skill;
        public UnityEngine.Transform center;
        public ProjectileBase bolt;
        public ProjectileBase echo;
        public LightningStrikeEffect lightning;
        public AreaOfEffect flames;
        public AreaOfEffect drain;
        public TrailDissolveEffect blinkTrail;
        public GroundExpandingAttack earthshatter;
        public GroundExpandingAttack fissure;
    }

    /// <summary>
    /// The spells' states, entered from the ground state (the graph's start state) on the spell's axis when Rage has
    /// the mana (Rage.FulfillsManaRequirement tells of a shortfall itself), each spending it and sending the skill's
    /// PlayerUsedSkillEvent; a spell whose Skill the tree lacks gets no state. The combat stance holds the player
    /// still between the scenario's START_COMBAT_STANCE and END_COMBAT_STANCE.
    /// </summary>
    public static void AddSpells(FSM fsm, SpellParts parts)
    {
        var ground = fsm.primeNode;

        void Spell(string id, ConditionTask extra, params ActionTask[] effect)
        {
            Skill skill = parts.skill(id);
            if (!skill)
            {
                return;
            }
            var state = fsm.AddState(id, nameof(PlayerStateGroup.Action));
            state.AddAction(Stand());
            state.AddAction(new ExecuteFunction(typeof(Rage), nameof(Rage.SpendMana)));
            if (!(skill is PlayerHeal))
            {
                state.AddAction(On(skill.gameObject, new ExecuteFunction(typeof(Skill), nameof(Skill.SendUsedEvent))));
            }
            foreach (var action in effect)
            {
                state.AddAction(action);
            }
            var mana = new CheckProperty(typeof(Rage), nameof(Rage.FulfillsManaRequirement), true);
            fsm.AddTransition(ground, state, extra == null ? All(Press(parts.axis(id)), mana) : All(Press(parts.axis(id)), extra, mana));
            fsm.AddTransition(state, ground, new Timeout { timeout = CastDuration });
        }

        var heal = parts.skill("Heal");
        if (heal)
        {
            Spell("Heal", new CheckProperty(typeof(Fjor), nameof(Fjor.CanHeal), true),
                On(heal.gameObject, new ExecuteFunction(typeof(PlayerHeal), nameof(PlayerHeal.Use))));
        }
        Spell("Thunderbolt", null, new PlayerFaceNearestTarget(), new PlayFX { overrideAgent = parts.lightning.gameObject },
            Shoot(parts.bolt, parts, 1, false));
        Spell("Firestorm", null, new PlayerFaceNearestTarget(), Shoot(parts.bolt, parts, 3, true));
        Spell("Barrage", null, new PlayerFaceNearestTarget(), Shoot(parts.bolt, parts, 5, true));
        Spell("BladeEcho", null, new PlayerFaceNearestTarget(), Shoot(parts.echo, parts, 1, false));
        Spell("FlameRise", null, new SpawnAreaOfEffect { areaOfEffect = parts.flames });
        Spell("Drain", null, new SpawnAreaOfEffect { areaOfEffect = parts.drain });
        Spell("Blink", new CheckCanBlink(), new FaceBlinkTarget(), new TeleportToCombatant { fx = parts.blinkTrail });
        Spell("Ward", null, new ExecuteFunction(typeof(Ward), nameof(Ward.RestoreFull)));
        Spell("Earthshatter", null, Ground(parts.earthshatter, nameof(GroundExpandingAttack.SetLaunchType)),
            Ground(parts.earthshatter, nameof(GroundExpandingAttack.Initiate)));
        Spell("Fissure", null, Ground(parts.fissure, nameof(GroundExpandingAttack.SetLaunchType)),
            Ground(parts.fissure, nameof(GroundExpandingAttack.Initiate)));
        // Apotheosis is its used event alone, which the StunAllOnLowLife rune answers.
        Spell("Apotheosis", null);

        var stance = fsm.AddState("CombatStance", nameof(PlayerStateGroup.Priority));
        stance.AddAction(Stand());
        fsm.AddTransition(ground, stance, new CheckEvent { eventName = "START_COMBAT_STANCE" });
        fsm.AddTransition(stance, ground, new CheckEvent { eventName = "END_COMBAT_STANCE" });
    }

    /// <summary>Calls the ground attack's method (its launch type is down held: both ways).</summary>
    private static ExecuteFunction Ground(GroundExpandingAttack attack, string method) =>
        On(attack.gameObject, new ExecuteFunction(typeof(GroundExpandingAttack), method));

    /// <summary>Shoots a spell's projectile from the player's center, toward the faced side, amount at a time.</summary>
    private static ShootProjectile Shoot(ProjectileBase projectile, SpellParts parts, int amount, bool spread) => new ShootProjectile
    {
        projectile = projectile, sourcePosition = parts.center, offsetFromTarget = UnityEngine.Vector2.right, fireTowardFacing = true,
        targetDirection = new BBParameter<UnityEngine.Vector2> { useBlackboard = true },
        targetVector = new BBParameter<UnityEngine.Vector2> { useBlackboard = true },
        amount = amount, spread = spread, overrideProjectileSpeed = 300f
    };

    /// <summary>The task runs on the given object instead of the player.</summary>
    private static T On<T>(UnityEngine.GameObject target, T task) where T : Task
    {
        task.agentIsOverride = true;
        task.overrideAgent.value = target;
        return task;
    }

    private static PlayerMove Move() => new PlayerMove { speed = RunSpeed };

    /// <summary>
    /// Stops running: the player stands where it is while the state lasts.
    /// </summary>
    private static PlayerMove Stand() => new PlayerMove { speed = RunSpeed, multiplier = 0, faceMovement = false };

    private static ConditionTask Press(VirtualAxis axis) =>
        new ConsumeReleasedIfPressed { axis = axis, mode = ConsumeReleasedIfPressed.Mode.Press };

    /// <summary>The key let go: time has passed since its release.</summary>
    private static ConditionTask Released(VirtualAxis axis) =>
        new CheckTimeSinceReleased { axis = axis, value = 0f };

    /// <summary>
    /// The dash key while a dash is left (they come back after a cooldown).
    /// </summary>
    private static ConditionTask Dash(VirtualAxis dash) =>
        All(new CheckProperty(typeof(PlayerDashStat), nameof(PlayerDashStat.DashesLeft), 0, CompareMethod.GreaterThan),
            Press(dash));

    private static ConditionTask AirJump(VirtualAxis jump) =>
        All(new CheckProperty(typeof(Fjor), nameof(Fjor.MaxJumps), 2),
            new CheckProperty(typeof(Fjor), nameof(Fjor.JumpsLeft), 0, CompareMethod.GreaterThan), Press(jump));

    /// <summary>Up held in a climb area (true), or the area left or up let go (false).</summary>
    private static ConditionTask Climb(VirtualAxis vertical, bool climbing) =>
        new ConditionList { checkMode = climbing ? ConditionList.ConditionsCheckMode.AllTrueRequired : ConditionList.ConditionsCheckMode.AnyTrueSuffice }
            .AddCondition(new CheckProperty(typeof(Fjor), nameof(Fjor.Climbable), null, climbing ? CompareMethod.NotEqualTo : CompareMethod.EqualTo))
            .AddCondition(climbing ? new CheckInputSign { axis = vertical, valueB = 1f } : new ConsumeReleased { axis = vertical });

    private static ConditionTask Grounded(bool grounded) =>
        new CheckProperty(typeof(CharacterMovement), nameof(CharacterMovement.IsGrounded), grounded);

    /// <summary>
    /// Touching a wall while holding a direction: the player faces the way it is held.
    /// </summary>
    private static ConditionTask TowardWall(VirtualAxis horizontal) =>
        All(new CheckProperty(typeof(Fjor), nameof(Fjor.TouchingWall), true), new CheckHold { axis = horizontal, value = 0f });

    private static ConditionList All(params ConditionTask[] conditions)
    {
        var list = new ConditionList();
        foreach (var condition in conditions)
        {
            list.AddCondition(condition);
        }
        return list;
    }
}
