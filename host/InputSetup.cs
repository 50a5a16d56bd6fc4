// The input objects that every scene holds, built as their scene and asset files would be: the InputProvider with
// the controls asset (src/Data/Controls.inputactions, shipped inside the game's assembly) and its VirtualAxis
// assets, and the EventSystem with the Input System's UI module. The assets are made once and shared by every
// scene, as Unity loads an asset once: InputProvider keeps the axes in static lookups across scene loads.
using System.Collections.Generic;
using System.IO;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using Zalvavia.Input;

namespace Host
{
    public static class InputSetup
    {
        private const string ControlsResource = "Data/Controls.inputactions";

        /// <summary>The spell axes: bound to Skill1/Skill2 by InputProvider from the profile's skill slots.</summary>
        private static readonly string[] SpellAxes =
        {
            "heal", "thunderbolt", "drain", "flamerise", "blink", "earthshatter",
            "fissure", "firestorm", "bladeecho", "barrage", "ward", "apotheosis",
        };

        private static InputActionAsset _controls;
        private static Dictionary<string, VirtualAxis> _axes;
        private static readonly Dictionary<string, InputActionReference> _references = new Dictionary<string, InputActionReference>();

        /// <summary>The controls asset, read from its JSON on first use.</summary>
        public static InputActionAsset Controls
        {
            get
            {
                if (_controls is null)
                {
                    using Stream stream = typeof(InputProvider).Assembly.GetManifestResourceStream(ControlsResource)
                        ?? throw new FileNotFoundException("The game's assembly holds no " + ControlsResource);
                    using var reader = new StreamReader(stream);
                    _controls = InputActionAsset.FromJson(reader.ReadToEnd());
                    _controls.name = "Controls";
                }
                return _controls;
            }
        }

        /// <summary>An InputActionReference asset to "Map/Action" of the controls asset (one per action).</summary>
        public static InputActionReference Reference(string mapAndAction)
        {
            if (!_references.TryGetValue(mapAndAction, out InputActionReference reference))
            {
                reference = InputActionReference.Create(Controls.FindAction(mapAndAction, true));
                _references[mapAndAction] = reference;
            }
            return reference;
        }

        /// <summary>The VirtualAxis assets by the InputProvider field that holds them ("jump", "horizontal", ...).</summary>
        public static IReadOnlyDictionary<string, VirtualAxis> Axes
        {
            get
            {
                if (_axes is null)
                {
                    _axes = new Dictionary<string, VirtualAxis>();
                    VirtualAxis vertical = Axis("vertical", "Gameplay/Vertical");
                    VirtualAxis modifier = Axis("modifierSecondaryWeapon", "Gameplay/ModifierSecondaryWeapon");
                    Axis("horizontal", "Gameplay/Horizontal");
                    Axis("jump", "Gameplay/Jump", vertical, modifier);
                    Axis("primaryAttack", "Gameplay/Attack", vertical, modifier);
                    Axis("block", "Gameplay/Block", vertical, modifier);
                    Axis("dash", "Gameplay/Dash", vertical, modifier);
                    Axis("interact", "Gameplay/Interact");
                    Axis("map", "Gameplay/Map");
                    Axis("skill1", "Gameplay/Skill1", vertical, modifier);
                    Axis("skill2", "Gameplay/Skill2", vertical, modifier);
                    Axis("submit", "UI/Submit");
                    Axis("cancel", "UI/Cancel");
                    Axis("cancelUI", "UI/CancelUI");
                    foreach (string spell in SpellAxes)
                    {
                        Axis(spell, null, vertical, modifier);
                    }
                }
                return _axes;
            }
        }

        /// <summary>
        /// The scene's InputProvider object (call inside Engine.Build). Its Init is called by the scene's own
        /// start-up event (e.g. the title's FirstLaunchManager.onNonFirstLaunch), as the game's scenes do.
        /// </summary>
        public static InputProvider BuildInputProvider()
        {
            var go = new GameObject("InputProvider");
            var provider = go.AddComponent<InputProvider>();
            foreach (KeyValuePair<string, VirtualAxis> axis in Axes)
            {
                Engine.SetField(provider, axis.Key, axis.Value);
            }
            Engine.SetField(provider, "skill1ActionRef", Reference("Gameplay/Skill1"));
            Engine.SetField(provider, "skill2ActionRef", Reference("Gameplay/Skill2"));
            Engine.SetField(provider, "controlsAsset", Controls);
            return provider;
        }

        /// <summary>The scene's EventSystem with the UI module that moves the selection on UI/Navigate.</summary>
        public static EventSystem BuildEventSystem()
        {
            var go = new GameObject("EventSystem");
            var eventSystem = go.AddComponent<EventSystem>();
            var module = go.AddComponent<InputSystemUIInputModule>();
            module.actionsAsset = Controls;
            module.move = Reference("UI/Navigate");
            return eventSystem;
        }

        private static VirtualAxis Axis(string field, string action, VirtualAxis modifierVertical = null, VirtualAxis modifierSecondaryWeapon = null)
        {
            var axis = ScriptableObject.CreateInstance<VirtualAxis>();
            axis.name = field;
            if (action != null)
            {
                Engine.SetField(axis, "actionRef", Reference(action));
            }
            Engine.SetField(axis, "modifierVertical", modifierVertical);
            Engine.SetField(axis, "modifierSecondaryWeapon", modifierSecondaryWeapon);
            _axes[field] = axis;
            return axis;
        }
    }
}
