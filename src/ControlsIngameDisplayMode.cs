/*
 * Chooses whether in-game control hints show all entries or only skills.
 */
using UnityEngine;

public enum ControlsIngameDisplayMode
{
    ShowAll,
    ShowOnlySkills
}
