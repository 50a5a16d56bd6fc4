// The level's masteries and skills part, built as the scene holds it: the skill tree's skills (SkillTreePart).
using StandIn;
using UnityEngine;

namespace Host
{
    public static class MasteryPart
    {
        /// <summary>Builds the part into the level (call inside Engine.Build, after the HUD).</summary>
        public static void Build()
        {
            SkillTreePart.Build();
        }
    }
}
