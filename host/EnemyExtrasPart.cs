// The enemies' extra parts, built from code as the scene file would place them, in the band from x = -350 to -300: a
// sentinel (an enemy kind's body) standing guard facing right. Its aggro trigger takes the player, the first combatant that comes
// in, as its target (AggroToNeutral) and, on that first entry, sends a shockwave along the floor (ShockwaveInstantiator);
// an upward knockback makes it hang at the top of its arc (KnockbackGravityDamper).
using Combat;
using StandIn;
using UnityEngine;

namespace Host
{
    public static class EnemyExtrasPart
    {
        public const float SentinelX = -350;

        /// <summary>The width of the sentinel's aggro trigger, centred on it.</summary>
        public const float AggroWidth = 30;

        public static void Build()
        {
            var sentinel = EnemyKinds.Body<Combatant>("ENEMY_Sentinel", new Vector2(20, 30), 6, 5, 5, "sentinel_name");
            sentinel.transform.position = new Vector2(SentinelX, 0);

            var damper = sentinel.gameObject.AddComponent<KnockbackGravityDamper>();
            Engine.SetField(damper, "dampCurve", AnimationCurve.Linear(0, .3f, 1, 1));
            Engine.SetField(damper, "uppercutDampCurve", AnimationCurve.Linear(0, .1f, 1, 1));

            var shockwave = sentinel.gameObject.AddComponent<ShockwaveInstantiator>();
            Engine.SetField(shockwave, "prefab", EnemyKinds.Shockwave().gameObject);
            Engine.SetField(shockwave, "bothSides", false);
            Engine.SetField(shockwave, "count", 2);

            var aggro = new GameObject("AggroTrigger") { layer = LevelScene.Layer("Trigger") };
            aggro.transform.SetParent(sentinel.transform, false);
            var box = aggro.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(AggroWidth, 40);
            box.offset = new Vector2(0, 20);
            var trigger = aggro.AddComponent<AggroToNeutral>();
            Engine.SetField(trigger, "owner", sentinel);
            trigger.onFirstEnter.AddPersistentCall((System.Action)shockwave.Activate);
        }
    }
}
