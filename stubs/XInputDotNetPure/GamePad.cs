// Stand-in for XInputDotNetPure.GamePad and PlayerIndex (XInputDotNET): no pad is driven; the last vibration set
// for each player is recorded and can be read back.
using System.Collections.Generic;

namespace XInputDotNetPure
{
    public enum PlayerIndex
    {
        One,
        Two,
        Three,
        Four,
    }

    /// <summary>The motor speeds last set for a player (0 = still, 1 = full).</summary>
    public readonly struct Vibration
    {
        public Vibration(float leftMotor, float rightMotor)
        {
            LeftMotor = leftMotor;
            RightMotor = rightMotor;
        }

        public float LeftMotor { get; }

        public float RightMotor { get; }
    }

    public static class GamePad
    {
        private static readonly Dictionary<PlayerIndex, Vibration> Vibrations = new Dictionary<PlayerIndex, Vibration>();

        /// <summary>The last vibration set per player; a player never set has no entry.</summary>
        public static IReadOnlyDictionary<PlayerIndex, Vibration> LastVibration => Vibrations;

        public static void SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
        {
            Vibrations[playerIndex] = new Vibration(leftMotor, rightMotor);
        }
    }
}
