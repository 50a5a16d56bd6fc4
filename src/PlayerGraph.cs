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
/// clinging to a wall and jumping off it, over the player tasks. State tags are the PlayerStateGroup names.
/// </summary>
public static class PlayerGraph
{
    public const int RunSpeed = 130;
    private const float WallJumpPush = 160;

    /// <summary>
    /// Builds the graph over the input axes it reads.
    /// </summary>
    public static FSM Create(VirtualAxis horizontal, VirtualAxis vertical, VirtualAxis jump)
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
        cling.AddAction(new PlayerMove { speed = RunSpeed, multiplier = 0, faceMovement = false });

        var wallJump = fsm.AddState("WallJump", nameof(PlayerStateGroup.Jumping));
        wallJump.AddAction(new AddForce
        {
            forceX = -WallJumpPush, forceY = 0f, relativeToFacedDirection = true, once = true
        });
        wallJump.AddAction(new PlayerJump { wallJumpUp = true, isWallClimb = true });

        fsm.AddTransition(ground, jumping, PressJump(jump));
        fsm.AddTransition(ground, fall, Grounded(false));

        fsm.AddTransition(jumping, ground, All(new Timeout { timeout = .1f }, Grounded(true)));
        fsm.AddTransition(jumping, cling, All(new Timeout { timeout = .1f }, TowardWall(horizontal)));

        fsm.AddTransition(fall, ground, Grounded(true));
        fsm.AddTransition(fall, cling, TowardWall(horizontal));

        fsm.AddTransition(cling, ground, Grounded(true));
        fsm.AddTransition(cling, wallJump, PressJump(jump));
        fsm.AddTransition(cling, fall, new ConditionList { checkMode = ConditionList.ConditionsCheckMode.AnyTrueSuffice }
            .AddCondition(new CheckProperty(typeof(Fjor), nameof(Fjor.WallClinging), false))
            .AddCondition(new CheckInputValue { axis = vertical, value = 0f, checkType = CompareMethod.LessThan }));

        fsm.AddTransition(wallJump, ground, All(new Timeout { timeout = .1f }, Grounded(true)));
        fsm.AddTransition(wallJump, cling, All(new Timeout { timeout = .2f }, TowardWall(horizontal)));

        fsm.SetStartState(ground);
        return fsm;
    }

    private static PlayerMove Move() => new PlayerMove { speed = RunSpeed };

    private static ConditionTask PressJump(VirtualAxis jump) =>
        new ConsumeReleasedIfPressed { axis = jump, mode = ConsumeReleasedIfPressed.Mode.Press };

    private static ConditionTask Grounded(bool grounded) =>
        new CheckProperty(typeof(CharacterMovement), nameof(CharacterMovement.IsGrounded), grounded);

    /// <summary>
    /// Touching a wall while holding a direction: the player faces the way it is held.
    /// </summary>
    private static ConditionTask TowardWall(VirtualAxis horizontal) =>
        All(new CheckProperty(typeof(Fjor), nameof(Fjor.TouchingWall), true),
            new CheckInputValue { axis = horizontal, value = 0f, checkType = CompareMethod.NotEqualTo });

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
