// Stand-in for XInputDotNetPure.GamePad and PlayerIndex (XInputDotNET): no pad is driven; the vibration last set for
// each player is recorded, and LastVibration reads it.
using System.Collections.Generic;

namespace XInputDotNetPure
{
    public enum PlayerIndex
    {
        One,
    }

    public static class GamePad
    {
        private static readonly Dictionary<PlayerIndex, (float left, float right)> _vibration =
            new Dictionary<PlayerIndex, (float left, float right)>();

        public static void SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
        {
            _vibration[playerIndex] = (leftMotor, rightMotor);
        }

        /// <summary>Not XInput's: the motor speeds last set for the player, (0, 0) before any.</summary>
        public static (float left, float right) LastVibration(PlayerIndex playerIndex) =>
            _vibration.TryGetValue(playerIndex, out var v) ? v : (0f, 0f);
    }
}
