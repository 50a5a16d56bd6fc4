// The enemy kinds in the level (x = 4300 to 5800), built from code as the scene file would place them: LevelManager
// lists their prefabs beside the walker's, for the code that spawns enemies by ID, and the level holds one of each,
// some 250 to 300 px apart, so that they meet the player one at a time: first the tracker (a boss) in its arena,
// then the catacomb guardian, the floating enemy, the alchemist and the exploding enemy.
using System.Collections.Generic;
using Combat;
using StandIn;
using UnityEngine;

namespace Host
{
    public static class EnemiesPart
    {
        public const float GuardianX = 4980, FloatingX = 5250, AlchemistX = 5510, ExplodingX = 5760;

        /// <summary>The tracker stands in its arena between two low blocks (the player jumps over them).</summary>
        public const float TrackerX = 4520, ArenaLeftX = 4330, ArenaRightX = 4710, ArenaBlockHeight = 24;

        /// <summary>The floating enemy hovers this high above the floor.</summary>
        public const float FloatingHeight = 50;

        public static void Build()
        {
            var levelManager = Object.FindObjectOfType<LevelManager>(true);
            // The shaker that shakes an enemy on its fuse, as the level holds it.
            if (!Object.FindObjectOfType<Shaker>(true))
            {
                new GameObject("Shaker").AddComponent<Shaker>();
            }
            var prefabs = new List<Combatant>(Engine.GetField<List<Combatant>>(levelManager, "enemyPrefabs"));
            var guardian = EnemyKinds.Guardian();
            var floating = EnemyKinds.Floating();
            var alchemist = EnemyKinds.Alchemist(prefabs.Find(x => x.name == "ENEMY_Walker"));
            var exploding = EnemyKinds.Exploding();
            var tracker = EnemyKinds.Tracker(prefabs.Find(x => x.name == "ENEMY_Walker"));
            prefabs.AddRange(new[] { guardian, floating, alchemist, exploding, tracker });
            Engine.SetField(levelManager, "enemyPrefabs", prefabs);

            BuildArena();
            Place(tracker, TrackerX);
            Place(guardian, GuardianX);
            Place(floating, FloatingX, FloatingHeight);
            Place(alchemist, AlchemistX);
            Place(exploding, ExplodingX);
        }

        /// <summary>
        /// The tracker's arena: a low block on each side, the walls its moves find; and, where the level has no boss
        /// bar yet, a plain one, since a dying boss restores the bar's colours.
        /// </summary>
        private static void BuildArena()
        {
            foreach (float x in new[] { ArenaLeftX, ArenaRightX })
            {
                LevelScene.Block("ArenaBlock", new Vector2(x, ArenaBlockHeight / 2), new Vector2(20, ArenaBlockHeight));
            }
            if (!Object.FindObjectOfType<BossStatBar>(true))
            {
                var bar = new GameObject("BossStatBar").AddComponent<BossStatBar>();
                Engine.SetField(bar, "colorsToSet", new UnityEngine.UI.Image[0]);
            }
        }

        private static void Place(Combatant prefab, float x, float y = 0)
        {
            Object.Instantiate(prefab, new Vector2(x, y), Quaternion.identity).name = prefab.name;
        }
    }
}
