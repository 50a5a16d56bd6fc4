/*
 * Screen regions a tutorial mask can cover, with None as zero.
 */
using UnityEngine;

public enum TutorialMaskingType
{
	None,
	Mana,
	ScreenLeft,
	ScreenRight,
	SkillsAndFury,
	MiddleTopTransparent
}
