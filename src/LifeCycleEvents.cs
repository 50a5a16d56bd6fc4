using UnityEngine;

/// <summary>
/// Tells teardown code (OnDisable, OnDestroy, trigger exits) that the application is quitting, so it skips work that
/// would touch objects already destroyed. Listens to Application.quitting from its first use on.
/// </summary>
public static class LifeCycleEvents
{
    static LifeCycleEvents()
    {
        Application.quitting += () => Quitting = true;
    }

    public static bool Quitting { get; private set; }
}
