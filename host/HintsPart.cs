// The level's hints and controls, as its scene holds them: the controls display at the bottom left of the HUD (the
// skill keys, and attack, dash, block and weapon swap when the "Controls shown in game" option shows all), the popup
// of an important item collected, the flash where the player blocks a strike (these three every level holds:
// LevelScene.BuildCore), and in this part's band of the level the Firestorm hint, a trigger with its world-space hint
// above it. The words come from the "Tutorials" table.
using System;
using Audio;
using Combat;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zalvavia.Input;

namespace Host
{
    public static class HintsPart
    {
        /// <summary>The Firestorm hint's trigger, in this part's band of the level (x = 6200 to 6600).</summary>
        public static readonly Vector2 FirestormHintPosition = new Vector2(6500, 0);

        public static void Build(Transform hud, Fjor player)
        {
            BuildControlsDisplay(hud);
            BuildCollectItemPresenter(hud);
            BuildBlockPresenter(player);
        }

        /// <summary>
        /// The controls display at the bottom left: one key icon and its name a control; IngameControlsDisplay shows
        /// and hides them as the option says.
        /// </summary>
        internal static IngameControlsDisplay BuildControlsDisplay(Transform hud)
        {
            var root = LevelScene.Rect("IngameControlsDisplay", hud, new Vector2(-190f, -90f), new Vector2(100f, 90f));
            var display = root.gameObject.AddComponent<IngameControlsDisplay>();
            var controls = new (string field, string axis, string entry)[]
            {
                ("skill1", "skill1", "controls_skill_1"),
                ("skill2", "skill2", "controls_skill_2"),
                ("attack", "primaryAttack", "controls_attack"),
                ("dash", "dash", "controls_dash"),
                ("block", "block", "controls_block"),
                ("switchWeap", "modifierSecondaryWeapon", "controls_swap_weapon"),
            };
            for (int i = 0; i < controls.Length; i++)
            {
                var control = LevelScene.Rect(controls[i].field, root, new Vector2(0f, 40f - 16f * i), new Vector2(100f, 14f));
                var key = LevelScene.AxisView("Key", control, new Vector2(-40f, 0f));
                Engine.SetField(key, "axis", InputSetup.Axes[controls[i].axis]);
                TitleScene.Label("Name", control, new Vector2(10f, 0f), TutorialsPart.Table, controls[i].entry);
                Engine.SetField(display, controls[i].field, control.gameObject);
            }
            return display;
        }

        /// <summary>The popup of an important item collected: its icon, name and description, and its sound.</summary>
        internal static CollectItemPresenterUI BuildCollectItemPresenter(Transform hud)
        {
            var root = LevelScene.Rect("CollectItemPresenter", hud, new Vector2(0f, 40f), new Vector2(240f, 80f));
            var presenter = root.gameObject.AddComponent<CollectItemPresenterUI>();
            Engine.SetField(presenter, "canvasGroup", root.gameObject.AddComponent<CanvasGroup>());
            Engine.SetField(presenter, "iconField", LevelScene.Graphic<Image>("Icon", root, new Vector2(0f, 24f), new Vector2(24f, 24f)));
            Engine.SetField(presenter, "titleField", LevelScene.Graphic<TextMeshProUGUI>("Title", root, new Vector2(0f, 0f), new Vector2(200f, 16f)));
            Engine.SetField(presenter, "textField", LevelScene.Graphic<TextMeshProUGUI>("Text", root, new Vector2(0f, -20f), new Vector2(220f, 24f)));
            Engine.SetField(presenter, "audioFX", LevelScene.Child<AudioEffect>(root, "CollectSound"));
            return presenter;
        }

        /// <summary>The block flash: the player's blocks, perfect or not, call it with the blocked hit.</summary>
        internal static BlockPresenter BuildBlockPresenter(Fjor player)
        {
            var presenter = new GameObject("BlockPresenter").AddComponent<BlockPresenter>();
            Engine.SetField(presenter, "effect", LevelScene.Effect(presenter.transform, "BlockFX"));
            player.onDidPerfectBlock.AddPersistentCall((Action<Hit>)presenter.PresentBlock);
            player.onDidNonPerfectBlock.AddPersistentCall((Action<Hit>)presenter.PresentBlock);
            return presenter;
        }

        /// <summary>
        /// The Firestorm hint: a trigger that reacts to the player, and above it a world-space hint (the spell's name
        /// and key) that fades in while the player is inside, once the sword has been received.
        /// </summary>
        internal static FirestormHint BuildFirestormHint(Vector2 position)
        {
            var go = new GameObject("FirestormHint") { layer = LevelScene.Layer("Trigger") };
            go.transform.position = position;
            var box = go.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(120f, 60f);
            box.offset = new Vector2(0f, 30f);

            var canvas = new GameObject("HintCanvas", typeof(RectTransform), typeof(Canvas));
            canvas.transform.SetParent(go.transform, false);
            canvas.transform.localPosition = new Vector3(0f, 70f, 0f);
            canvas.AddComponent<CanvasGroup>();
            var hintUI = canvas.AddComponent<WorldspaceHint>();
            TitleScene.Label("Name", canvas.transform, new Vector2(10f, 0f), TutorialsPart.Table, "hint_firestorm");
            var key = LevelScene.AxisView("Key", canvas.transform, new Vector2(-40f, 0f));
            Engine.SetField(key, "axis", InputSetup.Axes["firestorm"]);

            var hint = go.AddComponent<FirestormHint>();
            Engine.SetField(hint, "_hintUI", hintUI);
            return hint;
        }
    }
}
