// Stand-in for UnityEngine.InputSystem.Keyboard (Input System package): the keyboard device, one key control
// per key, named as the Input System names them ("a", "space", "leftArrow", "1", "f1", "numpad0", ...).
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public class Keyboard : InputDevice
    {
        private static readonly (string name, string display)[] OtherKeys =
        {
            ("space", "Space"), ("enter", "Enter"), ("tab", "Tab"), ("backquote", "`"),
            ("quote", "'"), ("semicolon", ";"), ("comma", ","), ("period", "."),
            ("slash", "/"), ("backslash", "\\"), ("leftBracket", "["), ("rightBracket", "]"),
            ("minus", "-"), ("equals", "="), ("upArrow", "Up Arrow"), ("downArrow", "Down Arrow"),
            ("leftArrow", "Left Arrow"), ("rightArrow", "Right Arrow"), ("escape", "Escape"), ("backspace", "Backspace"),
            ("delete", "Delete"), ("insert", "Insert"), ("home", "Home"), ("end", "End"),
            ("pageUp", "Page Up"), ("pageDown", "Page Down"), ("capsLock", "Caps Lock"), ("leftShift", "Left Shift"),
            ("rightShift", "Right Shift"), ("leftCtrl", "Left Control"), ("rightCtrl", "Right Control"), ("leftAlt", "Left Alt"),
            ("rightAlt", "Right Alt"), ("numpadEnter", "Num Enter"),
        };

        private readonly Dictionary<string, KeyControl> _keys = new Dictionary<string, KeyControl>(StringComparer.OrdinalIgnoreCase);

        public Keyboard()
        {
            // Only part of Unity's key set is built: numpad operators, meta keys, print screen,
            // scroll lock and similar keys have no control here.
            foreach (char c in "abcdefghijklmnopqrstuvwxyz")
            {
                // Display names are fixed here, while Unity takes a key's display name from the
                // current keyboard layout.
                AddKey(c.ToString(), char.ToUpperInvariant(c).ToString());
            }
            foreach (char c in "1234567890")
            {
                AddKey(c.ToString(), c.ToString());
            }
            for (int i = 1; i <= 12; i++)
            {
                AddKey("f" + i, "F" + i);
            }
            for (int i = 0; i <= 9; i++)
            {
                AddKey("numpad" + i, "Num " + i);
            }
            foreach ((string keyName, string display) in OtherKeys)
            {
                AddKey(keyName, display);
            }
        }

        private static Keyboard _current;

        public static Keyboard current
        {
            get
            {
                InputSystem.EnsureInitialized();
                return _current;
            }
        }

        public override void MakeCurrent()
        {
            _current = this;
        }

        public KeyControl upArrowKey => Key("upArrow");
        public KeyControl downArrowKey => Key("downArrow");
        public KeyControl leftArrowKey => Key("leftArrow");
        public KeyControl rightArrowKey => Key("rightArrow");
        public KeyControl aKey => Key("a");
        public KeyControl dKey => Key("d");
        public KeyControl sKey => Key("s");
        public KeyControl wKey => Key("w");
        public KeyControl xKey => Key("x");

        private void AddKey(string keyName, string display)
        {
            _keys[keyName] = Add(new KeyControl(), keyName, display);
        }

        private KeyControl Key(string keyName) => _keys[keyName];
    }
}
