/*
 * Keeps the game paused while any watched menu is active: the in-game menu manager, or the
 * artifact or skill menu found in the scene at Start. Each open or close of these menus works out
 * the pause state from all three sources again, then pauses or resumes time. It also handles
 * hazard damage events: the player is made briefly immune and slowed down, the screen fades to
 * black, the player is moved back to the last grounded position, and the screen fades back in.
 */
using UnityEngine;
using Combat;
using Zalvavia.Input;

public class GameStateManager : Singleton<GameStateManager>
{
    private enum PauseState
    {
        Unpaused,
        Paused
    }

    private PauseState _pauseState;
    private UIMenu runeMenu;
    private UIMenu skillMenu;
    /// <summary>
    /// Reads through the singleton instance, so that instance must exist.
    /// </summary>
    public static bool Paused => Singleton<GameStateManager>.Instance._pauseState == PauseState.Paused;

    /// <summary>
    /// Worked out from all three sources, so closing one menu keeps the game paused while another
    /// is still active.
    /// </summary>
    private static bool ShouldBePaused =>
        IngameMenuManager.Active ||
        (Instance.runeMenu != null && Instance.runeMenu.gameObject.activeSelf) ||
        (Instance.skillMenu  != null && Instance.skillMenu .gameObject.activeSelf);

    private void Start()
    {
        // Override pausing if the player is in a menu
        runeMenu  = Object.FindObjectOfType<ArtifactUIManager>(true);
        // Passing true also finds inactive menus. A menu that is not found is skipped by the
        // null-conditional subscriptions below.
        skillMenu = Object.FindObjectOfType<SkillUIManager>(true);

        Cursor.visible = false;

        runeMenu?.onOpen.AddListener(UpdatePausedState);
        runeMenu?.onClose.AddListener(UpdatePausedState);
        
        skillMenu?.onOpen.AddListener(UpdatePausedState);
        skillMenu?.onClose.AddListener(UpdatePausedState);

        IngameMenuManager.OnOpen.AddListener(UpdatePausedState);
        IngameMenuManager.OnClose.AddListener(UpdatePausedState);
        
        // Hazard listening
        EventCenter.AddListener<PlayerHurtByHazardEvent>(OnPlayerHurtByHazard);
    }

    private void UpdatePausedState() => Instance.SetPauseInternal(ShouldBePaused);

    private void SetPauseInternal(bool pause)
    {
        _pauseState = pause ? PauseState.Paused : PauseState.Unpaused;
        if (pause)
        {
            TimeManager.PauseTime();
        }
        else
        {
            TimeManager.ResumeTime();
        }
    }

    private static void OnPlayerHurtByHazard(PlayerHurtByHazardEvent e)
    {
        // Hazard hits are ignored once health is at or below zero.
        if ((Stat) LevelManager.Player.Health <= 0)
        {
            return;
        }

        // Remembers the earlier immunity, so the fade callback only clears immunity that this
        // method set.
        var wasImmune = LevelManager.Player.Immune;
        LevelManager.Player.Immune = true;

        TimeManager.SlowMotion(1.5f, AnimationCurve.Constant(0, 1, 0.25f));

        ScreenUtility.SetCrossfadeColor(Color.black);
        // The reposition, the state-machine event and the input reset all run in the fade-out
        // callback, once the screen is black.
        ScreenUtility.FadeOut(() =>
        {
            LevelManager.Player.ReturnToLastGroundedPos();
            LevelManager.Player.FSMOwner.SendEvent("AFTER_HAZARD_STAND_UP");

            InputProvider.ResetAxes();

            if (!wasImmune)
            {
                LevelManager.Player.Immune = false;
            }

            ScreenUtility.FadeIn(null, 0, 0);
            TimeManager.SlowMotion(0.5f, AnimationCurve.EaseInOut(0, 0.5f, 1, 1));
        }, 0, 0);
    }
}
