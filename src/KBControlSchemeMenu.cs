/*
 * Lets the player pick keyboard scheme A or B, with a scroll view that animates between its left
 * and right ends. Choosing either scheme resets the key bindings, marks the first launch as done
 * and closes the menu. If the menu opens with non-keyboard input and fromIngameOrMainMenu is not
 * set, the choice is skipped: first launch is marked done, and the gamepad menu and button are
 * opened and selected instead.
 */
using Zalvavia;
using Zalvavia.Input;
using UnityEngine;
using UnityEngine.UI;

public class KBControlSchemeMenu : UIMenu
{
    [SerializeField] private ScrollRect scroll;
    [SerializeField] private bool fromIngameOrMainMenu;
    [SerializeField] private UIMenu toOpenIfGamepad;
    [SerializeField] private MenuButton toSelectIfGamepad;

    private Tween<float> _currentPosTween;

    public override void Open()
    {
        base.Open();
        
        // With fromIngameOrMainMenu set, the menu stays open even for non-keyboard input.
        if (InputProvider.InputSource != InputProvider.InputSources.Keyboard)
        {
            if (fromIngameOrMainMenu)
            {
                return;
            }
            PlayerPreferences.firstLaunchHappened = true;
            Close();
            toOpenIfGamepad.Open();
            toSelectIfGamepad.Select();
            return;
        }
    }

    public void SetToLeft()
    {
        // Stopping the running tween keeps two tweens from writing the scroll position at once.
        if (_currentPosTween)
        {
            _currentPosTween.Stop();
        }

        var start = scroll.horizontalNormalizedPosition;

        // Duration is start/5 seconds, proportional to the distance to travel. For example, 0.5
        // gives 0.1 s, a full scroll from 1 takes 0.2 s, and at 0 the duration is 0.
        _currentPosTween = Tween<float>.From(start)
            .To(0)
            .ForValue(delegate(float x)
            {
                scroll.horizontalNormalizedPosition = x;
                return;
            }).ForTime(start / 5)
            .WithType(TweenType.EaseInOut).UnscaledTime()
            .Begin();
    }

    public void SetToRight()
    {
        if (_currentPosTween)
        {
            _currentPosTween.Stop();
        }

        var start = scroll.horizontalNormalizedPosition;

        // The same scheme in the other direction: (1 - start)/5 seconds, so from 0.75 it takes
        // 0.05 s.
        _currentPosTween = Tween<float>.From(start)
            .To(1)
            .ForValue(delegate(float x)
            {
                scroll.horizontalNormalizedPosition = x;
                return;
            }).ForTime((1 - start) / 5)
            .WithType(TweenType.EaseInOut).UnscaledTime()
            .Begin();
    }

    public void ChooseA()
    {
        InputBindManager.ResetToKBSchemeA();
        PlayerPreferences.firstLaunchHappened = true;
        Close();
    }

    public void ChooseB()
    {
        InputBindManager.ResetToKBSchemeB();
        PlayerPreferences.firstLaunchHappened = true;
        Close();
    }
}
