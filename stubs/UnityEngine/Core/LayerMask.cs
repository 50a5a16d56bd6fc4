// Stand-in for UnityEngine.LayerMask (Unity engine): a bit mask of layers, with the game's layer names in a small table.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        // Unity's built-in layers plus the layers the game names in code. StandIn.Engine.SetLayerName changes the table.
        internal static readonly string[] Names = CreateNames();

        private int _mask;

        public int value
        {
            get => _mask;
            set => _mask = value;
        }

        public static implicit operator int(LayerMask mask) => mask._mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { _mask = intVal };

        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < Names.Length; i++)
            {
                if (Names[i] == layerName) return i;
            }
            return -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string layerName in layerNames)
            {
                int layer = NameToLayer(layerName);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }

        private static string[] CreateNames()
        {
            var names = new string[32];
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            var game = new List<string> { "Player", "Enemy", "Projectile", "Trigger", "Phasing", "ReflectionOnly", "Damageable", "FG", "OneWay" };
            for (int i = 0; i < game.Count; i++) names[6 + i] = game[i];
            return names;
        }

        public override string ToString() => _mask.ToString();
    }
}
