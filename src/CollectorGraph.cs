using NodeCanvas.StateMachines;
using NodeCanvas.Tasks.Actions;
using NodeCanvas.Tasks.Conditions;

/// <summary>
/// The collector's behaviour graphs (the data their FSMOwners run): the smoke it appears from, which after its
/// puff fires its signal (the scene wires that to Collector.Materialize), and the collector itself, whose catcher holds
/// what it catches while it binds the chaos, and which then lets go and announces it (Collector.InvokeAfterChaosBind).
/// </summary>
public static class CollectorGraph
{
    /// <summary>Seconds of the smoke's puff, and of the chaos bind.</summary>
    public const float SmokeDuration = 1, BindDuration = 1.5f;

    public static FSM Smoke()
    {
        var fsm = new FSM { name = "CollectorSmoke" };
        var puff = fsm.AddState("Puff");
        var signal = fsm.AddState("Signal");
        signal.AddAction(new ExecuteFunction(typeof(SignalUltEventWrapper), nameof(SignalUltEventWrapper.Fire)));
        fsm.AddTransition(puff, signal, new Timeout { timeout = SmokeDuration });
        return fsm;
    }

    public static FSM Collector()
    {
        var fsm = new FSM { name = "Collector" };
        var bind = fsm.AddState("ChaosBind");
        bind.AddAction(new SetProperty(typeof(CharacterCatcher), nameof(CharacterCatcher.Active), true));
        var bound = fsm.AddState("Bound");
        bound.AddAction(new SetProperty(typeof(CharacterCatcher), nameof(CharacterCatcher.Active), false));
        bound.AddAction(new ExecuteFunction(typeof(Collector), nameof(global::Collector.InvokeAfterChaosBind)));
        fsm.AddTransition(bind, bound, new Timeout { timeout = BindDuration });
        return fsm;
    }
}
