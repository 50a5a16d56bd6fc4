// The level's decoration, built from code as its scene file would hold it (blank sprites stand for the missing art):
// the background layers that lag behind the camera (parallax), the scrolling clouds and the blinking eyes in them, the
// pond by the checkpoint (its water material, its stripes, the reeds mirrored in it, and its sparkles, which a breeze
// starts lifting after a while), swaying, spinning and
// randomized props, the ledge's corner pieces, and what follows the player: its shadow on the ground, a firefly that
// trails it and a glow that keeps to it.
using StandIn;
using UnityEngine;
using Zalvavia.Physics;

namespace Host
{
    public static class DecorPart
    {
        /// <summary>The pond's surface, left of the player's start; the reeds stand on its bank.</summary>
        public const float PondX = -300, PondY = -10;

        public static void Build()
        {
            BuildBackground();
            BuildPond();
            BuildProps();
            BuildFollowers();
        }

        /// <summary>Two layers under one root, each lagging behind the camera by its own factor.</summary>
        private static void BuildBackground()
        {
            var root = new GameObject("Background").transform;
            var far = Layer(root, "BG-Far", new Vector2(.9f, .9f));
            var clouds = LevelScene.Child<SpriteRenderer>(far, "Clouds");
            Engine.SetField(clouds.gameObject.AddComponent<SpriteScroll>(), "scrollSpeedX", .02f);
            var near = Layer(root, "BG-Near", new Vector2(.5f, .8f));
            LevelScene.Child<SpriteRenderer>(near, "Eyes").gameObject.AddComponent<BGEyesBlinking>();
        }

        private static Transform Layer(Transform root, string name, Vector2 lag)
        {
            var layer = new GameObject(name).transform;
            layer.SetParent(root, false);
            Engine.SetField(layer.gameObject.AddComponent<ParallaxOffsetOfParent>(), "parallaxMultiplier", lag);
            return layer;
        }

        /// <summary>The pond: its water sprite and material, the stripes of its far surface, and the reeds copied upside down under its line.</summary>
        private static void BuildPond()
        {
            var water = LevelScene.Child<SpriteRenderer>(null, "Water");
            water.transform.position = new Vector2(PondX, PondY);
            water.gameObject.AddComponent<WaterMaterialUpdater>();
            var stripes = new GameObject("WaterStripes").AddComponent<WaterStripeStack>();
            stripes.transform.SetParent(water.transform, false);
            stripes.stripeSprites = new[] { Engine.BlankSprite("Stripe"), Engine.BlankSprite("Stripe2") };
            stripes.stripeCount = 4;

            var reeds = LevelScene.Child<SpriteRenderer>(null, "Reeds");
            reeds.transform.position = new Vector2(PondX + 30, 0);
            Engine.SetField(reeds.gameObject.AddComponent<CopyForWaterReflection>(), "horizonY", 2 * PondY);

            var sparkles = new GameObject("Sparkles");
            sparkles.SetActive(false);
            sparkles.transform.SetParent(water.transform, false);
            var particles = sparkles.AddComponent<ParticleSystem>().main;
            particles.playOnAwake = false;
            var emitter = sparkles.AddComponent<AreaParticleEmitter>();
            emitter.areaSize = new Vector2(60, 10);
            emitter.playOnEnable = false;
            sparkles.AddComponent<ParticleSystemForceField>();
            sparkles.AddComponent<ForceFieldSetGravity>().gravity = -.2f;
            sparkles.SetActive(true);
        }

        /// <summary>
        /// A leaf floating up and down, a windmill's sails turning, stones lying every way, grass of random blades whose
        /// sway starts at a random point, the shrine kept on whole pixels, and the ledge's corner pieces.
        /// </summary>
        private static void BuildProps()
        {
            var leaf = LevelScene.Child<SpriteRenderer>(null, "Leaf");
            leaf.transform.position = new Vector2(PondX + 10, PondY);
            leaf.gameObject.AddComponent<Wobble>();
            var sails = LevelScene.Child<SpriteRenderer>(null, "WindmillSails");
            sails.transform.position = new Vector2(-350, 120);
            sails.gameObject.AddComponent<Rotator>();
            var stone = LevelScene.Child<SpriteRenderer>(null, "Stone");
            stone.transform.position = new Vector2(-260, 0);
            stone.gameObject.AddComponent<RandomizeRotation>();
            var grass = LevelScene.Child<SpriteRenderer>(null, "Grass");
            grass.transform.position = new Vector2(-255, 0);
            var randomize = grass.gameObject.AddComponent<RandomizeSprite>();
            Engine.SetField(randomize, "sprites", new[] { Engine.BlankSprite("Grass") });
            Engine.SetField(randomize, "rens", new[] { grass });
            Engine.SetField(randomize, "randomizeFlipX", true);
            grass.gameObject.AddComponent<Animator>();
            Engine.SetField(grass.gameObject.AddComponent<AnimatorCycleOffsetRandomizer>(), "offsetRange", new MinMaxRange(0, 1));

            GameObject.Find("Shrine").AddComponent<SnapToGird>();
            var ledge = GameObject.Find("Ledge").AddComponent<PlaceCornersOnPlatform>();
            Engine.SetField(ledge, "cornerL", LevelScene.Child<SpriteRenderer>(ledge.transform, "CornerL").transform);
            Engine.SetField(ledge, "cornerR", LevelScene.Child<SpriteRenderer>(ledge.transform, "CornerR").transform);
        }

        /// <summary>The player's shadow on the ground under it, a firefly that trails it and a glow on it.</summary>
        private static void BuildFollowers()
        {
            var player = Object.FindObjectOfType<Fjor>();
            var shadow = LevelScene.Child<SpriteRenderer>(player.transform, "Shadow");
            var characterShadow = shadow.gameObject.AddComponent<CharacterShadow>();
            Engine.SetField(characterShadow, "ground", (LayerMask)LayerMask.GetMask("Default", "FG"));
            Engine.SetField(characterShadow, "raycastOrigin", player.transform);

            var firefly = LevelScene.Child<SpriteRenderer>(null, "Firefly").gameObject.AddComponent<SmoothFollow>();
            Engine.SetField(firefly, "target", player.transform);
            Engine.SetField(firefly, "offset", new Vector2(-16, 40));
            var glow = LevelScene.Child<SpriteRenderer>(null, "PlayerGlow").gameObject.AddComponent<InstantFollow>();
            Engine.SetField(glow, "target", player.transform);
        }
    }
}
