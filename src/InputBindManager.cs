/*
 * Manages keyboard and gamepad rebinding. Awake gathers the RebindActionUI components under two
 * containers, and the reset methods return those entries to their defaults. Scheme A is the plain
 * keyboard default. Scheme B resets the keyboard entries and then layers a fixed path remap onto
 * the first action map. The static entry points go through Instance and then write the input
 * asset's bindings to disk via SaveSystem, so the singleton must have run Awake first.
 */
using System.Collections.Generic;
using Zalvavia.Input;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Samples.RebindUI;

public class InputBindManager : Singleton<InputBindManager>
{
    [SerializeField] private Transform kbBindContainer;
    [SerializeField] private Transform gamepadBindContainer;
    
    private RebindActionUI[] _rebindUIsKB;
    private RebindActionUI[] _rebindUIsGamepad;

    private void Awake()
    {
        // The arrays are filled once, so rebind entries added under the containers later are not
        // reset by the methods below.
        _rebindUIsKB = kbBindContainer.GetComponentsInChildren<RebindActionUI>();
        _rebindUIsGamepad = gamepadBindContainer.GetComponentsInChildren<RebindActionUI>();
    }

    public static void SaveBindsToDisk()
    {
        SaveSystem.SaveBinds(InputProvider.InputAsset);
    }
    
    public void ResetCustomBindsKB()
    {
        foreach (RebindActionUI UI in _rebindUIsKB)
        {
            UI.ResetToDefault();
        }
    }
    
    public void ResetCustomBindsGamepad()
    {
        foreach (RebindActionUI UI in _rebindUIsGamepad)
        {
            UI.ResetToDefault();
        }
    }

    public static void ResetToKBSchemeA()
    {
        Instance.ResetCustomBindsKB();
        SaveBindsToDisk();
    }
    
    public static void ResetToKBSchemeB()
    {
        Instance.ResetToSchemeBInternal();
        SaveBindsToDisk();
    }

    /// <summary>
    /// The reset runs before the overrides. This way scheme B is applied on top of default bindings
    /// instead of being undone by the reset.
    /// </summary>
    private void ResetToSchemeBInternal()
    {
        ResetCustomBindsKB();
        SetOverridesToB();
    }

    /// <summary>
    /// The dictionary is keyed by each binding's default path (binding.path), not its current
    /// override, so remaps do not chain. A binding originally on "&lt;Keyboard&gt;/j" becomes
    /// "&lt;Keyboard&gt;/s", while one originally on "&lt;Keyboard&gt;/s" becomes
    /// "&lt;Keyboard&gt;/downArrow". It does not end up on downArrow via j.
    /// </summary>
    private static void SetOverridesToB()
    {
        Dictionary<string, string> overrides = new Dictionary<string, string>
        {
            // GAMEPLAY
            // MOVEMENTS
            { "<Keyboard>/d", "<Keyboard>/rightArrow" },
            { "<Keyboard>/a", "<Keyboard>/leftArrow" },
            { "<Keyboard>/w", "<Keyboard>/upArrow" },
            { "<Keyboard>/s", "<Keyboard>/downArrow" },
                
            // ACTIONS
            { "<Keyboard>/j", "<Keyboard>/s" },
            { "<Keyboard>/f", "<Keyboard>/a" },
            { "<Keyboard>/k", "<Keyboard>/d" },
            
            // DEVTOOLS
            { "<Keyboard>/i", "<Keyboard>/q" },
            { "<Keyboard>/l", "<Keyboard>/w" },
        };

        // Only the first action map in the asset is remapped; bindings in other maps keep their
        // current paths.
        var actions = InputProvider.InputAsset.actionMaps[0].actions;

        foreach (var action in actions)
        {
            for (int i = 0; i < action.bindings.Count; i++)
            {
                var binding = action.bindings[i];

                if (overrides.TryGetValue(binding.path, out var newPath))
                {
                    // When a matched binding is a composite head, the part bindings that directly
                    // follow it are walked, and each part whose path is in the dictionary is
                    // overridden. The head itself gets no override.
                    if (binding.isComposite)
                    {
                        for (int j = i + 1; j < action.bindings.Count && action.bindings[j].isPartOfComposite; j++)
                        {
                            var compositePartBinding = action.bindings[j];

                            if (overrides.TryGetValue(compositePartBinding.path, out var compositeNewPath))
                            {
                                action.ApplyBindingOverride(j, new InputBinding { overridePath = compositeNewPath });
                            }
                        }
                    }
                    else
                    {
                        // Only overridePath is set, so the binding's other fields are left as they
                        // are.
                        action.ApplyBindingOverride(i, new InputBinding { overridePath = newPath });
                    }
                }
            }
        }
    }
}
