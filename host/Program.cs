// The start: does the engine's part. It registers the game's scenes (built from code as the scene files would be),
// loads the first one and runs the frame loop; each line of standard input presses, holds or releases keys for some
// frames, and after each line it prints what a player would see.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Scenes.Register();
            SceneManager.LoadScene(Scenes.First);
            Engine.Step(10);
            Console.WriteLine(Screen());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string error = Run(line);
                Console.WriteLine(error ?? Screen());
            }
            return 0;
        }

        /// <summary>
        /// Runs one input line: "wait N", "press KEY [N]" (pressed for one frame, then N frames, 5 if not given), "hold KEY N",
        /// "release KEY"; an empty line runs one frame.
        /// A key is a keyboard key name ("space", "enter", "leftArrow", "a") or a control path ("&lt;Gamepad&gt;/buttonSouth").
        /// </summary>
        public static string Run(string line)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                Engine.Step(1);
                return null;
            }
            string usage = $"? unknown input \"{line}\": use wait N, press KEY [N], hold KEY N, release KEY";
            bool Frames(int index, int fallback, out int frames)
            {
                frames = fallback;
                return words.Length <= index || int.TryParse(words[index], NumberStyles.None, CultureInfo.InvariantCulture, out frames);
            }
            bool keyed = words[0] == "press" || words[0] == "hold" || words[0] == "release";
            if (keyed && (words.Length < 2 || !IsKey(words[1])))
            {
                return usage;
            }
            switch (words[0])
            {
                case "wait" when Frames(1, 1, out int waited):
                    Engine.Step(waited);
                    return null;
                case "press" when Frames(2, 5, out int after):
                    Engine.Press(Path(words[1]));
                    Engine.Step(1);
                    Engine.Release(Path(words[1]));
                    Engine.Step(Math.Max(1, after));
                    return null;
                case "hold" when Frames(2, 1, out int held):
                    Engine.Press(Path(words[1]));
                    Engine.Step(held);
                    // Released from the next frame on, so the screen shows the last frame held.
                    Engine.Release(Path(words[1]));
                    return null;
                case "release":
                    Engine.Release(Path(words[1]));
                    Engine.Step(1);
                    return null;
                default:
                    return usage;
            }
        }

        /// <summary>Whether a key word names a control of a device (releasing it changes nothing else).</summary>
        private static bool IsKey(string key)
        {
            try
            {
                Engine.Release(Path(key));
                return true;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// A text shows unless its colour or a canvas group above it is fully transparent; a text in the world (under
        /// no canvas) shows while the camera sees it.
        /// </summary>
        private static bool Visible(UnityEngine.UI.Graphic text)
        {
            if (text.color.a <= 0f || !text.GetComponentInParent<Canvas>() && !InView(text.transform.position))
            {
                return false;
            }
            for (Transform t = text.transform; t; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group && group.alpha <= 0f)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>Whether a point of the world lies in the main camera's view.</summary>
        private static bool InView(Vector3 point)
        {
            var camera = Camera.main;
            if (!camera)
            {
                return false;
            }
            Vector3 c = camera.transform.position;
            float halfHeight = camera.orthographicSize, halfWidth = halfHeight * UnityEngine.Screen.width / UnityEngine.Screen.height;
            return Math.Abs(point.x - c.x) <= halfWidth && Math.Abs(point.y - c.y) <= halfHeight;
        }

        private static string Path(string key) => key.StartsWith("<") ? key : "<Keyboard>/" + key;

        /// <summary>
        /// What a player would see: the scene, the texts on screen (TextMeshPro's and Unity UI's), the selected menu
        /// entry, the player, the enemies in the main camera's view, the camera's position and the time scale when it
        /// is not 1.
        /// </summary>
        public static string Screen()
        {
            var sb = new StringBuilder();
            sb.Append("scene: ").Append(SceneManager.GetActiveScene().name).AppendLine();
            var texts = UnityEngine.Object.FindObjectsOfType<TMP_Text>().Select(t => (graphic: (UnityEngine.UI.Graphic)t, t.text))
                .Concat(UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>().Select(t => (graphic: (UnityEngine.UI.Graphic)t, t.text)))
                .Where(t => t.graphic.isActiveAndEnabled && !string.IsNullOrWhiteSpace(t.text) && Visible(t.graphic))
                .Select(t => t.text.Trim().Replace('\n', ' '));
            sb.Append("texts: ").Append(string.Join(" | ", texts)).AppendLine();
            var selected = EventSystem.current ? EventSystem.current.currentSelectedGameObject : null;
            if (selected)
            {
                var label = selected.GetComponentInChildren<TMP_Text>();
                sb.Append("selected: ").Append(label ? label.text : selected.name).AppendLine();
            }
            var player = LevelManager.Player;
            if (player)
            {
                Vector3 p = player.transform.position;
                sb.Append(FormattableString.Invariant(
                    $"player: x={p.x:0.#} y={p.y:0.#} hp={player.Health.CurrentValue}/{player.Health.MaxValue} mana={player.Rage.CurrentValue}/{player.Rage.MaxValue} fury={player.Fury.CurrentValue}/{player.Fury.MaxValue} money={PlayerProfile.Current?.currency ?? 0}"))
                    .AppendLine();
            }
            var camera = Camera.main;
            if (camera)
            {
                Vector3 c = camera.transform.position;
                foreach (var enemy in UnityEngine.Object.FindObjectsOfType<Combat.Combatant>())
                {
                    Vector3 e = enemy.transform.position;
                    if (enemy.isActiveAndEnabled && enemy.Faction == Combat.Faction.Enemy && enemy.Health && InView(e))
                    {
                        sb.Append(FormattableString.Invariant(
                            $"enemy: {enemy.name} x={e.x:0.#} y={e.y:0.#} hp={enemy.Health.CurrentValue}/{enemy.Health.MaxValue}")).AppendLine();
                    }
                }
                sb.Append(FormattableString.Invariant($"camera: x={Math.Round(c.x, 1) + 0:0.#} y={Math.Round(c.y, 1) + 0:0.#}")).AppendLine();
            }
            if (Time.timeScale != 1f)
            {
                sb.Append(FormattableString.Invariant($"time scale: {Time.timeScale:0.##}")).AppendLine();
            }
            return sb.ToString().TrimEnd();
        }
    }
}
