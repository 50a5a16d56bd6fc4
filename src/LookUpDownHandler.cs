/*
 * Moves a Cinemachine framing transposer's vertical screen position so the player can look up or
 * down. The vertical stick must be held past .82 with no horizontal input while the player is
 * nearly still. After a short timer, the framing shifts; any other state restores defaultScreenY.
 */
using Cinemachine;
using Zalvavia.Input;
using UnityEngine;

public class LookUpDownHandler : MonoBehaviour
{
    VirtualAxis _vertical;
    VirtualAxis _horizontal;

    Fjor _player;
    CinemachineFramingTransposer _cam;

    const float defaultScreenY = 0.65f;

    void Start()
    {
        _player = LevelManager.Player;
        // Disables itself if there is no player or no framing transposer, so Update never runs
        // with nulls.
        if (!_player)
        {
            enabled = false;
            return;
        }

        _cam = GetComponent<CinemachineVirtualCamera>().GetCinemachineComponent<CinemachineFramingTransposer>();
        if (!_cam)
        {
            enabled = false;
            return;
        }
    }

    const float delay = 0.4f;
    float _timer;

    void Update()
    {
        if (CinematicModeController.Active)
            return;

        if (!GameplayInputHandler.Active)
            return;

        //all inputs other than Y axis are checked and use default value if active
        if (InputProvider.Vertical.AnalogValue < .82f && InputProvider.Vertical.AnalogValue > -.82f  ||  _player.Movement.TotalVelocity.sqrMagnitude > .1f || InputProvider.Horizontal.IsPressed)
        {
            // Any stick value inside ±.82, movement with squared speed over .1, or horizontal
            // input resets the look. Setting -.1 adds a tenth of a second before the next look
            // starts.
            _timer = -.1f;
            _cam.m_ScreenY = defaultScreenY;
            return;
        }

        else if (InputProvider.PrimaryAttack.IsPressed || InputProvider.Jump.IsPressed)
        {
            // Reached only while the stick is held and the player is still. Attack or jump resets
            // to -1, so looking then takes 1 + 0.4 = 1.4 seconds of holding.
            _timer = -1f;
            _cam.m_ScreenY = defaultScreenY;
            return;
        }

        if(InputProvider.Vertical.AnalogValue > .82f)
        {
            _timer += Time.deltaTime;
            if (_timer < delay)
                return;

            // The timer keeps running while the stick is held, so the shifted framing stays until
            // a reset branch is hit.
            _cam.m_ScreenY = .9f;
        }
        else if(InputProvider.Vertical.AnalogValue < -.82f)
        {
            _timer += Time.deltaTime;
            if (_timer < delay)
                return;

            _cam.m_ScreenY = 0.24999997f;
        }
    }
}
