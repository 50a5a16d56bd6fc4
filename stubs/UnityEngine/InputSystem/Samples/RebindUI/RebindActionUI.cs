// Stand-in for UnityEngine.InputSystem.Samples.RebindUI.RebindActionUI (the Input System's rebinding
// sample): a menu entry for one binding of an action that shows the binding in its text, rebinds it
// interactively (a composite part by part) and resets it to its default.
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
                    int nextBindingIndex = bindingIndex + 1;
                    if (allCompositeParts && nextBindingIndex < action.bindings.Count && action.bindings[nextBindingIndex].isPartOfComposite)
                    {
                        PerformInteractiveRebind(action, nextBindingIndex, true);
                    }
                });
            _rebindOperation.Start();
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
