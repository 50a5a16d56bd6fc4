/*
 * Looks up the icon sprite for an input control name, such as "leftShift", "scroll/y" or
 * "buttonSouth", from sprites assigned in the Unity inspector. The static GetSprite forwards to
 * the one instance reached through the Singleton base. The keyboard and mouse names are checked
 * first. Any other name falls through to one of two GamepadIcons sets, chosen by whether
 * InputProvider reports a PlayStation controller. A name that matches nothing in either table
 * gives null, so callers must expect a missing icon.
 */
using Zalvavia.Input;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Holds one sprite field per supported key or control; every field that is left unassigned in the
/// inspector comes back as null from GetSprite.
/// </summary>
public class InputIcons : Singleton<InputIcons>
{
    //xbox icons

    public GamepadIcons xbox;
    
    //ps4 icons
   
    public GamepadIcons ps4;

    //keyboard icons
   
    public Sprite k0Icon;
   
    /// <summary>
    /// The top-row digit sprites k0Icon to k9Icon answer the names "0" to "9"; the numpad digits
    /// use the separate n0Icon to n9Icon set further down.
    /// </summary>
    public Sprite k1Icon;
    
    public Sprite k2Icon;
    
    public Sprite k3Icon;
    
    public Sprite k4Icon;
    
    public Sprite k5Icon;
    
    public Sprite k6Icon;
    
    public Sprite k7Icon;
    
    public Sprite k8Icon;
    
    public Sprite k9Icon;

    /// <summary>
    /// These answer "f1" to "f12"; no name above "f12" is matched.
    /// </summary>
    public Sprite f1Icon;
    
    public Sprite f2Icon;
    
    public Sprite f3Icon;
    
    public Sprite f4Icon;
    
    public Sprite f5Icon;
    
    public Sprite f6Icon;
    
    public Sprite f7Icon;
    
    public Sprite f8Icon;
    
    public Sprite f9Icon;
    
    public Sprite f10Icon;
    
    public Sprite f11Icon;
    
    public Sprite f12Icon;

    /// <summary>
    /// These answer "numpad0" to "numpad9", so a numpad digit can show a different icon from the
    /// same top-row digit.
    /// </summary>
    public Sprite n0Icon;
    
    public Sprite n1Icon;
    
    public Sprite n2Icon;
    
    public Sprite n3Icon;
    
    public Sprite n4Icon;
    
    public Sprite n5Icon;
    
    public Sprite n6Icon;
    
    public Sprite n7Icon;
    
    public Sprite n8Icon;
    
    public Sprite n9Icon;

    public Sprite numpadPeriodIcon;
    
    public Sprite numpadLockIcon;
    
    public Sprite numpadEnterIcon;

    /// <summary>
    /// Only "numpadMultiply" and "numpadPlus" reach these two; numpad minus and divide reuse
    /// hyphenIcon and slashIcon instead.
    /// </summary>
    public Sprite multiplyIcon;
    
    public Sprite plusIcon;

    public Sprite semicolonIcon;

    public Sprite quoteIcon;

    public Sprite backslashIcon;
    
    public Sprite slashIcon;
    
    public Sprite periodIcon;
    
    public Sprite commaIcon;
    
    public Sprite hyphenIcon;
    
    public Sprite equalsIcon;
    
    public Sprite openBracketIcon;
    
    public Sprite closeBracketIcon;
    
    public Sprite backtickIcon;

    public Sprite aIcon;
    
    public Sprite bIcon;
    
    public Sprite cIcon;
    
    public Sprite dIcon;
    
    public Sprite eIcon;
    
    public Sprite fIcon;
    
    public Sprite gIcon;
    
    public Sprite hIcon;
    
    public Sprite iIcon;
    
    public Sprite jIcon;
    
    /// <summary>
    /// This is returned for the name "k", the same way each other letter field is returned for its
    /// own letter.
    /// </summary>
    public Sprite keyKIcon;
    
    public Sprite lIcon;
    
    public Sprite mIcon;
    
    public Sprite nIcon;
    
    public Sprite oIcon;
    
    public Sprite pIcon;
    
    public Sprite qIcon;
    
    public Sprite rIcon;
    
    public Sprite sIcon;
    
    public Sprite tIcon;
    
    public Sprite uIcon;
    
    public Sprite vIcon;
    
    public Sprite wIcon;
    
    public Sprite xIcon;
    
    public Sprite yIcon;
    
    public Sprite zIcon;

    public Sprite backspaceIcon;
    
    public Sprite tabIcon;
    
    public Sprite shiftIcon;
    
    public Sprite controlIcon;
    
    public Sprite altIcon;
    
    public Sprite spaceIcon;
    
    public Sprite leftArrowIcon;
    
    public Sprite upArrowIcon;
    
    public Sprite rightArrowIcon;
    
    public Sprite downArrowIcon;
    
    public Sprite escapeIcon;
    
    public Sprite enterIcon;
    
    public Sprite capsIcon;
    
    public Sprite insIcon;
    
    public Sprite delIcon;
    
    public Sprite pgupIcon;
    
    public Sprite pgdownIcon;
    
    public Sprite homeIcon;
    
    public Sprite endIcon;
    
    /// <summary>
    /// Five names share this sprite: "windows", "leftWindows", "rightWindows", "leftMeta" and
    /// "rightMeta".
    /// </summary>
    public Sprite winIcon;
    
    /// <summary>
    /// This is returned only for "contextMenu".
    /// </summary>
    public Sprite appIcon;

    //mouse icon

    public Sprite mouseLeft;
    
    public Sprite mouseRight;
    
    public Sprite mouseMiddle;
    
    public Sprite mouseForward;
    
    public Sprite mouseBack;
    
    /// <summary>
    /// This is returned for "scroll", "scroll/y" and "scroll/up"; any other scroll name, such as
    /// "scroll/down", reaches the gamepad table and comes back null.
    /// </summary>
    public Sprite mouseWheelMove;

    /// <summary>
    /// The static entry point lets callers skip holding a reference; the result always comes from
    /// the sprites assigned on the Instance object.
    /// </summary>
    public static Sprite GetSprite(string controlPath)
    {

        return Instance.GetSpriteInternal(controlPath);
    }


    /// <summary>
    /// The switch compares the whole string exactly and case-sensitively, so "LeftShift" or
    /// "&lt;Keyboard&gt;/leftShift" match nothing here and go on to the gamepad table.
    /// </summary>
    Sprite GetSpriteInternal(string controlPath)
    {
     
        // For example, "rightCtrl" falls into the shared ctrl group and returns controlIcon, and
        // "numpadEnter" and "numEnter" both return numpadEnterIcon.
        switch (controlPath)
        {
          
            case "a":
                return aIcon;
            case "b":
                return bIcon;
            case "c":
                return cIcon;
            case "d":
                return dIcon;

            case "e":
                return eIcon;
            case "f":
                return fIcon;
            case "g":
                return gIcon;
            case "h":
                return hIcon;

            case "i":
                return iIcon;
            case "j":
                return jIcon;
            case "k":
                return keyKIcon;
            case "l":
                return lIcon;

            case "m":
                return mIcon;
            case "n":
                return nIcon;
            case "o":
                return oIcon;
            case "p":
                return pIcon;

            case "q":
                return qIcon;
            case "r":
                return rIcon;
            case "s":
                return sIcon;
            case "t":
                return tIcon;

            case "u":
                return uIcon;
            case "v":
                return vIcon;
            case "w":
                return wIcon;
            case "x":
                return xIcon;

            case "y":
                return yIcon;
            case "z":
                return zIcon;

                
                
            case "enter":   return enterIcon;   
            case "escape":  return escapeIcon;   
            case "backspace":   return backspaceIcon;   
            case "comma":return commaIcon;   
            case "period":  return periodIcon;   
            case "semicolon":return semicolonIcon;   
            case "space":return spaceIcon;   
            case "minus":return hyphenIcon;   
            case "equals":return equalsIcon;   
            case "slash":return slashIcon;   
            // The two international key names reuse the backslash sprite, since no separate fields
            // exist for them.
            case "backslash":
            case "intlYen":
            case "intlRo":
                return backslashIcon;   
            case "rightBracket":return closeBracketIcon;   
            case "leftBracket":return openBracketIcon;   
            case "quote":return quoteIcon;     
            case "backquote":return backtickIcon;     

            case "rightArrow":return rightArrowIcon;     
            case "leftArrow":return leftArrowIcon;     
            case "upArrow":return upArrowIcon;     
            case "downArrow":return downArrowIcon;     
            case "1":return k1Icon;     
            case "2":return k2Icon;     
            case "3":return k3Icon;     
            case "4":return k4Icon;     
            case "5":return k5Icon;     
            case "6":return k6Icon;     
            case "7":return k7Icon;     
            case "8":return k8Icon;     
            case "9":return k9Icon;     
            case "0":return k0Icon;     

            case "windows": 
            case "leftWindows": 
            case "rightWindows": 
            case "leftMeta": 
            case "rightMeta": 
                return winIcon;
            case "numpad1":return n1Icon;     
            case "numpad2":return n2Icon;     
            case "numpad3":return n3Icon;     
            case "numpad4":return n4Icon;     
            case "numpad5":return n5Icon;     
            case "numpad6":return n6Icon;     
            case "numpad7":return n7Icon;     
            case "numpad8":return n8Icon;     
            case "numpad9":return n9Icon;     
            case "numpad0":return n0Icon;     

            case "numpadMultiply": return multiplyIcon;
            case "numpadPlus": return plusIcon;
            // The numpad operators share sprites with the main-row hyphen and slash, so replacing
            // hyphenIcon also changes the numpad minus.
            case "numpadMinus": return hyphenIcon;
            case "numpadDivide": return slashIcon;
            case "numpadPeriod": return numpadPeriodIcon;
            // Two spellings are accepted for the numpad enter key, and two for num lock below.
            case "numpadEnter": 
            case "numEnter": 
                return numpadEnterIcon;
            case "numLock": 
            case "numpadLock": 
                return numpadLockIcon;
            case "alt": 
            case "leftAlt": 
            case "rightAlt": 
                return altIcon;
            case "ctrl": 
            case "leftCtrl": 
            case "rightCtrl": 
                return controlIcon;
            case "shift": 
            case "leftShift": 
            case "rightShift": 
                return shiftIcon;
            case "contextMenu": return appIcon;                   
            case "tab":return tabIcon;                   
            case "capsLock":return capsIcon;                   
            case "pageUp":return pgupIcon;                   
            case "pageDown":return pgdownIcon;                   
            case "end":return endIcon;                   
            case "home":return homeIcon;                   
            case "insert":return insIcon;                   
            case "delete":return delIcon;

            case "leftButton": return mouseLeft;                
            case "rightButton": return mouseRight;                
            case "middleButton": return mouseMiddle;                
            case "forwardButton": return mouseForward;                
            case "backButton": return mouseBack;                
            // All three wheel names map to the one wheel sprite, with no separate up or down art.
            case "scroll": return mouseWheelMove;                
            case "scroll/y": return mouseWheelMove;                
            case "scroll/up": return mouseWheelMove;

            // The function keys are the last keyboard names; anything after this goes to the
            // gamepad table.
            case "f1":return f1Icon;                   
            case "f2":return f2Icon;                   
            case "f3":return f3Icon;                   
            case "f4":return f4Icon;                   
            case "f5":return f5Icon;                   
            case "f6":return f6Icon;                   
            case "f7":return f7Icon;                   
            case "f8":return f8Icon;                   
            case "f9":return f9Icon;                   
            case "f10":return f10Icon;                   
            case "f11":return f11Icon;                   
            case "f12":return f12Icon;

            // A null controlPath matches no case and also lands here, where the gamepad lookup
            // returns null.
            default:

                // The set is picked from the flag each time, not stored, so icons follow a
                // controller switch on the next call; for example, "buttonSouth" with
                // CurrentControllerIsPS true returns ps4.buttonSouth.
                return InputProvider.CurrentControllerIsPS ? ps4.GetSprite(controlPath) : xbox.GetSprite(controlPath);
                

        }
    }
    
    /// <summary>
    /// The Serializable attribute lets Unity show and save these fields as nested groups under xbox
    /// and ps4; as a struct, each of those fields holds its own copy of the sprites.
    /// </summary>
    [System.Serializable]
    public struct GamepadIcons
    {
        
        public Sprite buttonSouth;
        
        public Sprite buttonNorth;
        
        public Sprite buttonEast;
        
        public Sprite buttonWest;

        public Sprite startButton;

        public Sprite selectButton;

        public Sprite selectButtonDS4;
        
        public Sprite leftTrigger;
        
        public Sprite rightTrigger;
        
        public Sprite leftShoulder;
        
        public Sprite rightShoulder;

        public Sprite dpad;
        public Sprite dpadUp;
        public Sprite dpadDown;
        public Sprite dpadLeft;
        public Sprite dpadRight;

        public Sprite leftStick;
        public Sprite rightStickUp;
        public Sprite rightStickDown;
        public Sprite rightStickLeft;
        public Sprite rightStickRight;

        public Sprite leftStickUp;
        public Sprite leftStickDown;
        public Sprite leftStickLeft;
        public Sprite leftStickRight;

        public Sprite rightStick;

        public Sprite leftStickPress;
        public Sprite rightStickPress;

        /// <summary>
        /// Maps gamepad control names to this set's sprites; direction names use a slash, as in
        /// "dpad/up", while the bare "dpad", "leftStick" and "rightStick" return the whole-control
        /// sprites.
        /// </summary>
        public Sprite GetSprite(string controlPath)
        {
            switch (controlPath)
            {

                case "buttonSouth": return buttonSouth;
                case "buttonNorth": return buttonNorth;
                case "buttonEast": return buttonEast;
                case "buttonWest": return buttonWest;

                case "start": return startButton;
                // "select" is the one case that looks at the connected device, not only at the
                // name.
                case "select": 
                           // Gamepad.current can be null when no gamepad is connected; the check
                           // below then picks selectButton.
                           var current = Gamepad.current;
                            // This test is independent of CurrentControllerIsPS, so an xbox set
                            // asked for "select" while a DualShock4-named pad is current returns
                            // that set's selectButtonDS4.
                            return current != null && current.name.Contains("DualShock4", System.StringComparison.OrdinalIgnoreCase) ? selectButtonDS4 : selectButton;
                
                case "leftTrigger": return leftTrigger;
                case "rightTrigger": return rightTrigger;

                case "leftShoulder": return leftShoulder;
                case "rightShoulder": return rightShoulder;

                case "dpad": return dpad;
                case "dpad/up": return dpadUp;
                case "dpad/down": return dpadDown;
                case "dpad/left": return dpadLeft;
                case "dpad/right": return dpadRight;


                // The stick directions are separate entries; "leftStickPress" is the stick click
                // and is distinct from "leftStick".
                case "leftStick/up": return leftStickUp;
                case "leftStick/down": return leftStickDown;
                case "leftStick/left": return leftStickLeft;
                case "leftStick/right": return leftStickRight;
                case "leftStick": return leftStick;
                case "leftStickPress": return leftStickPress;

                case "rightStick": return rightStick;
                case "rightStick/up": return rightStickUp;
                case "rightStick/down": return rightStickDown;
                case "rightStick/left": return rightStickLeft;
                case "rightStick/right": return rightStickRight;
                case "rightStickPress": return rightStickPress;

                // Names in neither table, including "" and "scroll/down", end here as null.
                default: return null;
            }
        }
    }

}
