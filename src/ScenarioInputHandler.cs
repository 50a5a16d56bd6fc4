/*
 * Takes over player input for a scripted scenario. StartHandling locks the player's X position if
 * lockPos is set, makes the player immune, tweens a vignette and pushes this handler onto the
 * InputProvider stack. StopHandling undoes these steps. While the handler is active, each input
 * update consumes the Cancel press. It can also put the player into combat stance on start and end
 * it on stop.
 */
using Zalvavia.Input;
using UnityEngine;
using UnityEngine.Serialization;

public class ScenarioInputHandler : MonoBehaviour, IInputHandler
{
    [SerializeField]
    bool facePlayerToThisAsWell = true;
	
    [SerializeField]
    bool putPlayerToCombatStanceOnStart;
    
    [SerializeField]
    bool lockPos = true;
    
    [FormerlySerializedAs("onStartActionsDelay")]
    [SerializeField]
    float combatStanceOnStartDelay;

    [SerializeField]
    bool endCombatStanceOnEnd = true;

    /// <summary>
    /// Static, so it turns the vignette on or off for all scenario handlers at once.
    /// </summary>
    public static bool shouldShowVignette = true;

    public void PutPlayerToCombatStance()
    {
        LevelManager.Player.FSMOwner.SendEvent("START_COMBAT_STANCE");

        if (facePlayerToThisAsWell)
            LevelManager.Player.Flippable.Face(transform.position);
    }

    public void StopPlayerToCombatStance()
    {
        LevelManager.Player.FSMOwner.SendEvent("END_COMBAT_STANCE");
    }

    /// <summary>
    /// Guards StartHandling and StopHandling against repeated calls, so each push is matched by
    /// exactly one pop.
    /// </summary>
    bool _inStack;

    public void StartHandling()
    {
        if (_inStack)
            return;

        if (lockPos)
            LevelManager.Player.LockPositionX(2f);

        LevelManager.Player.Immune = true;

        if (shouldShowVignette)
            ScreenUtility.TweenVignetteForScenario(1f);

        InputProvider.PushHandler(this);

        _inStack = true;
    }

    public void StopHandling()
    {
        if (!_inStack)
            return;

        LevelManager.Player.Immune = false;
        if (shouldShowVignette)
            ScreenUtility.TweenVignetteRestore(1f);

        InputProvider.PopHandler(this);

        _inStack = false;

        // The X lock is released after the pop, only if lockPos was set, matching StartHandling.
        if (lockPos)
            LevelManager.Player.UnlockPositionX();
    }
    
    /// <summary>
    /// Calls SilentReset on Submit, Jump, CancelUI, PrimaryAttack and Block; Cancel is not among
    /// them.
    /// </summary>
    public static void SilentReset()
    {
        InputProvider.Submit.SilentReset();
        InputProvider.Jump.SilentReset();
        InputProvider.CancelUI.SilentReset();
        InputProvider.PrimaryAttack.SilentReset();
        InputProvider.Block.SilentReset();
    }

    void IInputHandler.OnStartedHandlingInput()
    {
        // Invoke finds the method by name after combatStanceOnStartDelay seconds, hence nameof.
        if (putPlayerToCombatStanceOnStart)
            Invoke(nameof(PutPlayerToCombatStance), combatStanceOnStartDelay);
    }

    void IInputHandler.OnInputUpdated(InputProvider inputProvider)
    {
        // Consumes the Cancel press on every input update while this handler is active.
        InputProvider.Cancel.ConsumePressedTrigger();
    }

    void IInputHandler.OnStoppedHandlingInput()
    {
        // Ends the combat stance only when endCombatStanceOnEnd is set, whether or not the stance
        // was started.
        if(endCombatStanceOnEnd)
            StopPlayerToCombatStance();
    }
}
