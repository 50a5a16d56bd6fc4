// The effects that the player's and the walker's events play, built from code as their prefabs' children and the
// scene's persistent calls would hold them: each character carries an "Effects" object (two levels under the
// character, where the ghosts and the shake look for it) with the effects of its hits, stun, death, dash and heal.
// The player's are built for every level (LevelScene.BuildCore), the walker's with the first level.
// In the band from x = 7600 to 7680 a crossfade moves the player on through a dark screen.
using System.Collections.Generic;
using Combat;
using NodeCanvas.StateMachines;
using NodeCanvas.Tasks.Actions;
using StandIn;
using UnityEngine;
using UnityEngine.Rendering;

namespace Host
{
    public static class EffectsPart
    {
        /// <summary>Where the crossfade's trigger stands, and where it sets the player down.</summary>
        public const float CrossfadeTriggerX = 7610, CrossfadeTargetX = 7670;

        /// <summary>
        /// A strike of the walker's that the player blocks perfectly slows time to this scale, coming back to 1 over
        /// the seconds given.
        /// </summary>
        public const float SlowMotionScale = .3f, SlowMotionDuration = .5f;

        public static void Build()
        {
            var walkerPrefab = Engine.GetField<List<Combatant>>(Object.FindObjectOfType<LevelManager>(), "enemyPrefabs")[0];
            BuildWalkerEffects(walkerPrefab);
            // The scene's walker is a copy of the prefab made before this part: it gets the same children.
            foreach (var walker in Object.FindObjectsOfType<Combatant>())
            {
                if (walker.name == walkerPrefab.name)
                {
                    BuildWalkerEffects(walker);
                }
            }
            BuildCrossfade();
        }

        // ---------------------------------------------------------------- player

        /// <summary>
        /// The player's effects: a hit it deals stops the frame for a tick or more by its damage; its swing plays the
        /// slash animation; a hit it takes flashes the screen red and pushes its sprite; a dash fades in its trail,
        /// plays the dash animation and dissolves an afterimage; a heal to full glows its sprite, flashes the bloom
        /// and blends in the heal volume; its death darkens the screen's edges; its FlameRise spell ignites what it
        /// hits.
        /// </summary>
        internal static void BuildPlayerEffects(Fjor player)
        {
            var effects = Group(player.transform);
            var stop = LevelScene.Child<StopFrameEffect>(effects, "HitStopFX");
            player.onHitDealt.AddPersistentCall((System.Action<Hit>)stop.PlayScaled);

            var overlay = LevelScene.Child<ScreenOverlayEffect>(effects, "DamageOverlayFX");
            Engine.SetField(overlay, "color", new Color(1f, 0f, 0f));
            Engine.SetField(overlay, "duration", .3f);
            Engine.SetField(overlay, "curve", AnimationCurve.Linear(0, 1, 1, 0));
            player.onHitReceived.AddPersistentCall((System.Action)overlay.Play);
            SpriteOffset(effects, player);

            // The swing's animation: the graph's swing state plays its clip on a copy of this template, which follows
            // the player's facing until the clip's last frame.
            var slash = LevelScene.Child<AdvancedAnimationEffect>(effects, "SlashAnimationFX");
            Engine.SetField(slash, "parentHereOnPlay", true);
            Engine.SetField(slash, "trackFlipAfterUnparent", true);
            Engine.SetField(slash, "flippableParent", player.Flippable);
            var blackboard = player.GetComponent<FSMOwner>().blackboard;
            blackboard.AddVariable(PlayerGraph.SlashAnimation, slash.gameObject);
            blackboard.AddVariable(PlayerGraph.SlashClip, new AnimationClip { name = "Slash", length = PlayerGraph.AttackDuration });

            var dashStat = player.GetComponent<PlayerDashStat>();
            var trail = LevelScene.Child<TrailEffect>(effects, "DashTrailFX");
            Engine.SetField(trail, "playOnEnable", false);
            Engine.SetField(trail, "duration", PlayerGraph.DashDuration);
            Engine.SetField(trail, "curve", AnimationCurve.Linear(0, 0, 1, 1));
            dashStat.onReduced.AddPersistentCall((System.Action)trail.Play);
            var dashAnimation = LevelScene.Child<PlayerDashAnimationEffect>(effects, "DashAnimationFX");
            dashAnimation.instantiable = true;
            foreach (string clip in new[] { "horizontal", "diagonal", "vertical" })
            {
                Engine.SetField(dashAnimation, clip, new AnimationClip { name = "Dash_" + clip });
            }
            dashStat.onReduced.AddPersistentCall((System.Action)dashAnimation.Play);
            var afterimage = LevelScene.Child<TrailDissolveEffect>(effects, "DashAfterimageFX");
            afterimage.Renderer = afterimage.gameObject.AddComponent<SpriteRenderer>();
            Engine.SetField(afterimage, "duration", .4f);
            Engine.SetField(afterimage, "startFromZero", true);
            Engine.SetField(afterimage, "curve", AnimationCurve.Linear(0, 0, 1, 1));
            dashStat.onReduced.AddPersistentCall((System.Action)afterimage.Play);

            var glow = LevelScene.Child<SpriteCrossfadeEffect>(effects, "HealGlowFX");
            Engine.SetField(glow, "playOnEnable", false);
            Engine.SetField(glow, "duration", .5f);
            Engine.SetField(glow, "curve", AnimationCurve.Linear(0, 1, 1, 0));
            player.Health.onBecomeFull.AddPersistentCall((System.Action)glow.Play);
            var bloom = LevelScene.Child<BloomFlashEffect>(effects, "HealBloomFX");
            Engine.SetField(bloom, "bloomVolume", LevelScene.Child<Volume>(bloom.transform, "Bloom"));
            Engine.SetField(bloom, "playManuallyOnly", true);
            Engine.SetField(bloom, "randomBetweenTwoCurves", false);
            Engine.SetField(bloom, "endOnZero", true);
            Engine.SetField(bloom, "curve", AnimationCurve.Linear(0, 1, 1, 0));
            player.Health.onBecomeFull.AddPersistentCall((System.Action)bloom.Play);
            var volume = LevelScene.Child<Volume>(effects, "HealVolumeFX").gameObject.AddComponent<VolumeEffect>();
            Engine.SetField(volume, "playOnEnable", false);
            Engine.SetField(volume, "duration", .5f);
            Engine.SetField(volume, "curve", AnimationCurve.Linear(0, 1, 1, 0));
            player.Health.onBecomeFull.AddPersistentCall((System.Action)volume.Play);

            var vignette = LevelScene.Child<VignetteEffect>(effects, "DeathVignetteFX");
            player.onDeath.AddPersistentCall((System.Action)vignette.Play);

            // The FlameRise spell's burst (from SkillMenuPart) sets what it hits alight.
            foreach (var spawn in player.GetComponent<FSMOwner>().graph.GetAllTasksOfType<SpawnAreaOfEffect>())
            {
                if (spawn.areaOfEffect.value && spawn.areaOfEffect.value.name == "FlameRiseBurst")
                {
                    var ignite = spawn.areaOfEffect.value.gameObject.AddComponent<IgniteHitEffect>();
                    Engine.SetField(ignite, "ticks", 3);
                    Engine.SetField(ignite, "damagePerTick", 1);
                }
            }
        }

        // ---------------------------------------------------------------- walker

        /// <summary>
        /// The walker's effects: a hit it takes pushes its sprite, pops one of two sparks at random and a ring; its
        /// stun tints and shakes its sprite and leaves a ghost behind; its aggro draws a fading line; at death's door
        /// a mark breathes over it; its death leaves a ghost and dissolves its sprite; its strike blocked perfectly slows
        /// time for a moment. A copy summoned in dissolves in.
        /// </summary>
        internal static void BuildWalkerEffects(Combatant walker)
        {
            var effects = Group(walker.transform);
            SpriteOffset(effects, walker);

            var sparks = LevelScene.Child<RandomEffect>(effects, "HitSparksFX");
            Engine.SetField(sparks, "effects", new List<EffectBase>
            {
                LevelScene.Effect(sparks.transform, "SparkA"), LevelScene.Effect(sparks.transform, "SparkB"),
            });
            walker.onHitReceived.AddPersistentCall((System.Action<Hit>)sparks.PlayFromHit);
            var ring = LevelScene.Child<ScaleEffect>(effects, "HitRingFX");
            Engine.SetField(ring, "duration", .2f);
            Engine.SetField(ring, "curve", AnimationCurve.Linear(0, 0, 1, 1));
            walker.onHitReceived.AddPersistentCall((System.Action)ring.Play);

            LevelScene.Child<StunSpriteGlintEffect>(effects, "StunGlintFX");
            Engine.SetField(LevelScene.Child<SpriteShakeEffect>(effects, "StunShakeFX"), "shakeOnCombatantStun", true);
            Engine.SetField(LevelScene.Child<StunGhostEffect>(effects, "StunGhostFX"), "ghostPrefab", GhostPrefab());
            Engine.SetField(LevelScene.Child<DeathGhostEffect>(effects, "DeathGhostFX"), "ghostPrefab", GhostPrefab());

            var line = LevelScene.Child<LineRenderer>(effects, "AggroLineFX");
            var aggroLine = line.gameObject.AddComponent<LineEffect>();
            Engine.SetField(aggroLine, "renderer", line);
            walker.onAggro.AddPersistentCall((System.Action)aggroLine.Play);
            var fade = LevelScene.Child<LineRenderer>(effects, "AggroFadeFX").gameObject.AddComponent<LineCrossfadeEffect>();
            Engine.SetField(fade, "playOnEnable", false);
            Engine.SetField(fade, "curve", AnimationCurve.Linear(0, 0, 1, 1));
            walker.onAggro.AddPersistentCall((System.Action)fade.Play);

            var mark = LevelScene.Child<SpriteRenderer>(effects, "DeathsDoorMark");
            mark.gameObject.AddComponent<SpriteTransparencyBreath>();
            mark.gameObject.SetActive(false);
            Engine.SetField(walker, "deathsDoorIndicator", mark.gameObject);

            var dissolve = LevelScene.Child<TrailDissolveEffect>(effects, "DeathDissolveFX");
            Engine.SetField(dissolve, "ren", walker.Renderer);
            Engine.SetField(dissolve, "curve", AnimationCurve.Linear(0, 0, 1, 1));
            walker.onDeath.AddPersistentCall((System.Action)dissolve.Play);
            var slow = LevelScene.Child<SlowMotionEffect>(effects, "PerfectBlockedSlowMotionFX");
            Engine.SetField(slow, "duration", SlowMotionDuration);
            Engine.SetField(slow, "timeScale", AnimationCurve.Linear(0, SlowMotionScale, 1, 1));
            walker.onPerfectBlocked.AddPersistentCall((System.Action)slow.Play);

            var spawn = new GameObject("SpawnDissolveFX").AddComponent<SpriteDissolveEffect>();
            Engine.MakePrefab(spawn.gameObject);
            Engine.SetField(walker, "spawnFXPrefab", spawn);
        }

        /// <summary>Pushes the character's sprite on each hit it takes and jitters it while it is stunned.</summary>
        private static void SpriteOffset(Transform effects, Combatant combatant)
        {
            var offset = LevelScene.Child<SpriteOffsetEffect>(effects, "SpriteOffsetFX");
            Engine.SetField(offset, "renderer", combatant.Renderer);
            Engine.SetField(offset, "combatant", combatant);
        }

        private static Transform Group(Transform character)
        {
            var effects = new GameObject("Effects").transform;
            effects.SetParent(character, false);
            return effects;
        }

        /// <summary>The blank sprite the ghosts copy the character's sprite into.</summary>
        private static SpriteRenderer GhostPrefab()
        {
            var ghost = new GameObject("Ghost").AddComponent<SpriteRenderer>();
            Engine.MakePrefab(ghost.gameObject);
            return ghost;
        }

        // ---------------------------------------------------------------- crossfade

        /// <summary>
        /// A trigger that plays the crossfade the first time it is entered: the screen fades out, the player is set
        /// down at the effect's place facing right, and the screen fades in again.
        /// </summary>
        private static void BuildCrossfade()
        {
            var crossfade = new GameObject("Crossfade").AddComponent<InSceneCrossfadeEffect>();
            crossfade.transform.position = new Vector2(CrossfadeTargetX, 0);
            Engine.SetField(crossfade, "teleportPlayerToThisOnEnd", true);
            Engine.SetField(crossfade, "writeFacing", true);
            var gate = new GameObject("CrossfadeGate").transform;
            gate.position = new Vector2(CrossfadeTriggerX, 0);
            LevelScene.PlayerTrigger(gate, new Vector2(10, 40), null, null).onFirstEnter.AddPersistentCall((System.Action)crossfade.Play);
        }
    }
}
