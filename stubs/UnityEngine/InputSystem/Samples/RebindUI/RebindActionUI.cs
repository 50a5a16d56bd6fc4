// Stand-in for UnityEngine.InputSystem.Samples.RebindUI.RebindActionUI (the Input System's rebinding
// sample): a menu entry for one binding of an action that shows the binding in its text, rebinds it
// interactively (a composite part by part), asks the game's duplicate-bind popup when the new control is another
// action's too, and resets it to its default.
using System;
using TMPro;

namespace UnityEngine.InputSystem.Samples.RebindUI
{
    public class RebindActionUI : MonoBehaviour
    {
        [SerializeField] private InputActionReference _action;
        [SerializeField] private string _bindingId;
        [SerializeField] private InputBinding.DisplayStringOptions _displayStringOptions;
        [SerializeField] private TMP_Text _bindingText;

        private InputActionRebindingExtensions.RebindingOperation _rebindOperation;

        /// <summary>
        /// Asked when a rebind ends on a control that another action of the same map already reads: the new binding,
        /// that action's name, then what keeps the new binding and what reverts it. The game's copy of the sample
        /// calls its duplicate-bind popup here (UIDuplicateBindHandler.ShowBindOverridePopup, whose parameters these
        /// are); this stand-in, outside the game's assembly, reaches it through this field, which the scene sets.
        /// </summary>
        public static Action<InputBinding, string, Action, Action> duplicateBindFound;

        /// <summary>What the entry's binding text shows.</summary>
        public string bindingDisplayString { get; private set; } = string.Empty;

        public bool ResolveActionAndBinding(out InputAction action, out int bindingIndex)
        {
            bindingIndex = -1;
            action = _action ? _action.action : null;
            if (action == null || string.IsNullOrEmpty(_bindingId) || !Guid.TryParse(_bindingId, out Guid id))
            {
                return false;
            }
            for (int i = 0; i < action.bindings.Count; i++)
            {
                if (action.bindings[i].id == id)
                {
                    bindingIndex = i;
                    return true;
                }
            }
            return false;
        }

        public void UpdateBindingDisplay()
        {
            bindingDisplayString = ResolveActionAndBinding(out InputAction action, out int bindingIndex)
                ? action.GetBindingDisplayString(bindingIndex, _displayStringOptions)
                : string.Empty;
            if (_bindingText != null)
            {
                _bindingText.text = bindingDisplayString;
            }
        }

        /// <summary>Removes the binding's override (a composite's overrides on all its parts).</summary>
        public void ResetToDefault()
        {
            if (!ResolveActionAndBinding(out InputAction action, out int bindingIndex))
            {
                return;
            }
            if (action.bindings[bindingIndex].isComposite)
            {
                for (int i = bindingIndex + 1; i < action.bindings.Count && action.bindings[i].isPartOfComposite; i++)
                {
                    action.RemoveBindingOverride(i);
                }
            }
            else
            {
                action.RemoveBindingOverride(bindingIndex);
            }
            UpdateBindingDisplay();
        }

        /// <summary>The next control pressed becomes the binding; Escape cancels.</summary>
        public void StartInteractiveRebind()
        {
            if (!ResolveActionAndBinding(out InputAction action, out int bindingIndex))
            {
                return;
            }
            if (action.bindings[bindingIndex].isComposite)
            {
                int firstPart = bindingIndex + 1;
                if (firstPart < action.bindings.Count && action.bindings[firstPart].isPartOfComposite)
                {
                    PerformInteractiveRebind(action, firstPart, true);
                }
            }
            else
            {
                PerformInteractiveRebind(action, bindingIndex, false);
            }
        }

        private void PerformInteractiveRebind(InputAction action, int bindingIndex, bool allCompositeParts)
        {
            _rebindOperation?.Cancel();

            void CleanUp()
            {
                _rebindOperation?.Dispose();
                _rebindOperation = null;
            }

            string previousOverride = action.bindings[bindingIndex].overridePath;
            _rebindOperation = action.PerformInteractiveRebinding(bindingIndex)
                .WithCancelingThrough("<Keyboard>/escape")
                .OnCancel(operation =>
                {
                    UpdateBindingDisplay();
                    CleanUp();
                })
                .OnComplete(operation =>
                {
                    UpdateBindingDisplay();
                    CleanUp();
                    void Next()
                    {
                        int nextBindingIndex = bindingIndex + 1;
                        if (allCompositeParts && nextBindingIndex < action.bindings.Count && action.bindings[nextBindingIndex].isPartOfComposite)
                        {
                            PerformInteractiveRebind(action, nextBindingIndex, true);
                        }
                    }
                    void Revert()
                    {
                        if (previousOverride == null)
                        {
                            action.RemoveBindingOverride(bindingIndex);
                        }
                        else
                        {
                            action.ApplyBindingOverride(bindingIndex, previousOverride);
                        }
                        UpdateBindingDisplay();
                    }
                    InputBinding newBind = action.bindings[bindingIndex];
                    InputAction other = ActionAlsoBound(action, newBind.effectivePath);
                    if (other != null && duplicateBindFound != null)
                    {
                        duplicateBindFound(newBind, other.name, Next, Revert);
                        return;
                    }
                    Next();
                });
            _rebindOperation.Start();
        }

        /// <summary>The first other action of the action's map that has a binding on the path.</summary>
        private static InputAction ActionAlsoBound(InputAction action, string path)
        {
            foreach (InputAction other in action.actionMap.actions)
            {
                if (other == action)
                {
                    continue;
                }
                foreach (InputBinding binding in other.bindings)
                {
                    if (binding.effectivePath == path)
                    {
                        return other;
                    }
                }
            }
            return null;
        }

        private void OnEnable()
        {
            UpdateBindingDisplay();
        }

        private void OnDisable()
        {
            _rebindOperation?.Dispose();
            _rebindOperation = null;
        }
    }
}
