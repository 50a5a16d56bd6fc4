// The levels' props and mechanics, built from code as their scene files would hold them: in the first level's band
// from x = 7200 to 7800 a lift (a moving platform, sunk flush with the floor, that its transform effect carries up
// and down); in the second level, off the first level's way, spikes (a hazard whose area hurts the player, who is
// then sent back to safe ground).
using Combat;
using StandIn;
using UnityEngine;
using Zalvavia.Physics;

namespace Host
{
    public static class PropsPart
    {
        /// <summary>The spikes' place in the second level, the lift's in the first.</summary>
        public const float SpikesX = 1000, LiftX = 7500;

        /// <summary>How high the lift rises, and the seconds of one trip up and down.</summary>
        public const float LiftRise = 120, LiftPeriod = 4;

        public static void Build()
        {
            BuildLift();
        }

        internal static void BuildSpikes()
        {
            var go = new GameObject("Spikes") { tag = "Hazard", layer = LevelScene.Layer("Trigger") };
            go.transform.position = new Vector2(SpikesX, 0);
            go.AddComponent<Hazard>();
            var box = go.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(40, 10);
            box.offset = new Vector2(0, 5);
            var hit = go.AddComponent<Hit>();
            hit.damage = 1;
            hit.type = HitSourceType.Hazard;
            var area = go.AddComponent<AreaOfEffect>();
            Engine.SetField(area, "startDetectingAutomatically", true);
            Engine.SetField(area, "hitContinuously", true);
            Engine.SetField(area, "faction", Faction.Hazards);
            Engine.SetField(area, "targetLayers", (LayerMask)LayerMask.GetMask("Player"));
        }

        private static void BuildLift()
        {
            var go = new GameObject("Lift") { layer = LevelScene.Layer("Default") };
            go.SetActive(false);
            go.transform.position = new Vector2(LiftX, -5);
            go.AddComponent<BoxCollider2D>().size = new Vector2(60, 10);
            go.AddComponent<MovingObject>();
            var ride = go.AddComponent<TransformEffect>();
            var upAndDown = new AnimationCurve(new Keyframe(0, 0), new Keyframe(.25f, 0), new Keyframe(.5f, 1), new Keyframe(.75f, 1), new Keyframe(1, 0));
            Engine.SetField(ride, "curve", upAndDown);
            Engine.SetField(ride, "duration", LiftPeriod);
            Engine.SetField(ride, "amplitudeX", 0f);
            Engine.SetField(ride, "amplitudeY", LiftRise);
            Engine.SetField(ride, "loop", true);
            Engine.SetField(ride, "playOnEnable", true);
            go.SetActive(true);
        }
    }
}
