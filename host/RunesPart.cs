// The level's runes, built from code as the scene would hold them: the player's Artifacts object (the ArtifactInventory
// that the level holds, moved under the player as its messages name it, "Player/Artifacts") with one child for each
// rune class, named by the rune's ID, its words from the "Runes" string table (src/Data/Strings/Runes.en.json), a blank
// icon, its cooldown, and the prefabs and settings it spawns or applies; the EnemiesOnScreenDetector under the camera,
// the Shaker, and in the band x = 2000 to 2500 two rune pickups and a rune slot pickup. The rune menu and the HUD's
// cooldown bars are built in RuneMenuPart. All but the pickups are what every level holds (LevelScene.BuildCore).
using System;
using System.Collections.Generic;
using Combat;
using StandIn;
using UnityEngine;
using UnityEngine.Localization;

namespace Host
{
    public static class RunesPart
    {
        /// <summary>The string table of the runes' words.</summary>
        public const string Table = "Runes";

        /// <summary>Every rune: its ID (the name the code finds it by), its class, its cooldown in seconds and its tags.</summary>
        public static readonly (string id, Type type, float cooldown, Artifact.DescriptionTags[] tags)[] Runes =
        {
            ("Backstab", typeof(ArtifactBackstab), 0, new[] { Artifact.DescriptionTags.Attack }),
            ("BuffOnLowLife", typeof(ArtifactBuffOnLowLife), 0, null),
            ("DamageVsLowLife", typeof(ArtifactDamageVsLowLife), 0, new[] { Artifact.DescriptionTags.Attack }),
            ("DamageWave", typeof(ArtifactDamageWave), 2, new[] { Artifact.DescriptionTags.Attack }),
            ("DashDamage", typeof(ArtifactDashDamage), 0, null),
            ("DodgeChance", typeof(ArtifactDodgeChance), 0, null),
            ("FireOnStun", typeof(ArtifactFireOnStun), 5, null),
            ("FuryGainTradeoff", typeof(ArtifactFuryGainTradeoff), 0, new[] { Artifact.DescriptionTags.Fury }),
            ("FuryOnLowMana", typeof(ArtifactFuryOnLowMana), 0, new[] { Artifact.DescriptionTags.Fury }),
            ("HealOnBlock", typeof(ArtifactHealOnBlock), 0, null),
            ("HealOnSkill", typeof(ArtifactHealOnSkill), 0, new[] { Artifact.DescriptionTags.Skill }),
            ("IceOnDamageTaken", typeof(ArtifactIceOnDamageTaken), 4, null),
            ("ImperfectBlockImprove", typeof(ArtifactImperfectBlockImprove), 0, null),
            ("IncreaseMaxMana", typeof(ArtifactIncreaseMaxMana), 0, null),
            ("LifeRegen", typeof(ArtifactLifeRegen), 3, null),
            ("LightningOnHit", typeof(ArtifactLightningOnHit), 3, new[] { Artifact.DescriptionTags.Attack }),
            ("ManaGainIncrease", typeof(ArtifactManaGainIncrease), 0, new[] { Artifact.DescriptionTags.Attack }),
            ("ManaOnBlock", typeof(ArtifactManaOnBlock), 0, null),
            ("ManaOnSkill", typeof(ArtifactManaOnSkill), 0, new[] { Artifact.DescriptionTags.Skill }),
            ("ManaRegen", typeof(ArtifactManaRegen), 0, new[] { Artifact.DescriptionTags.Attack }),
            ("MoreStun", typeof(ArtifactMoreStun), 0, null),
            ("RampingSpellDamage", typeof(ArtifactRampingSpellDamage), 0, new[] { Artifact.DescriptionTags.Skill }),
            ("ReduceDashCD", typeof(ArtifactReduceDashCD), 0, null),
            ("ReduceRuneCD", typeof(ArtifactReduceRuneCD), 0, null),
            ("ShieldOnce", typeof(ArtifactShieldOnce), 10, null),
            ("StunAllOnLowLife", typeof(ArtifactStunAllOnLowLife), 30, null),
            ("StunImmune", typeof(ArtifactStunImmune), 0, null),
            ("StunOnce", typeof(ArtifactStunOnce), 0, new[] { Artifact.DescriptionTags.Skill }),
            ("SwapBuff", typeof(ArtifactSwapBuff), 5, new[] { Artifact.DescriptionTags.Attack }),
        };

        /// <summary>Mana that the mana regeneration runes give each tenth of a second.</summary>
        public const int ManaRegenPerTick = 10, ManaGainIncreasePerTick = 1;

        /// <summary>Seconds from an attack until the damage wave hits, and the wave's damage.</summary>
        public const float WaveDelay = .2f;
        public const int WaveDamage = 1;

        /// <summary>The pickups in the band x = 2000 to 2500: the shield rune, the damage wave rune, a rune slot.</summary>
        public static readonly Vector2 ShieldRunePosition = new Vector2(2100, 0), WaveRunePosition = new Vector2(2200, 0),
            RuneSlotPosition = new Vector2(2400, 0);

        public static float Cooldown(string id) => Array.Find(Runes, r => r.id == id).cooldown;

        internal static LocalizedString Words(string entry) => new LocalizedString(Table, entry);

        /// <summary>
        /// The player's runes, the EnemiesOnScreenDetector, the Shaker, the rune menu and the cooldown bars: what every
        /// level holds (called from LevelScene.BuildCore, after the HUD).
        /// </summary>
        internal static void BuildPlayerRunes()
        {
            var player = GameObject.Find("Player").GetComponent<Fjor>();
            var inventory = GameObject.Find("ArtifactInventory");
            inventory.name = "Artifacts";
            inventory.transform.SetParent(player.transform, false);
            foreach (var (id, type, cooldown, tags) in Runes)
            {
                BuildRune(inventory.transform, id, type, cooldown, tags);
            }
            SetRuneFields(inventory.transform, player);

            var detector = new GameObject("EnemiesOnScreenDetector") { layer = LevelScene.Layer("UI") };
            detector.transform.SetParent(GameObject.Find("Main Camera").transform, false);
            var screen = detector.AddComponent<BoxCollider2D>();
            screen.isTrigger = true;
            screen.size = new Vector2(480f, 270f);
            detector.AddComponent<EnemiesOnScreenDetector>();
            new GameObject("Shaker").AddComponent<Shaker>();
            RuneMenuPart.Build(GameObject.Find("HUD").transform, inventory.transform);
        }

        /// <summary>The first level's rune pickups.</summary>
        public static void Build()
        {
            BuildRunePickup("ShieldOnce", ShieldRunePosition);
            BuildRunePickup("DamageWave", WaveRunePosition);
            BuildRuneSlotPickup(RuneSlotPosition);
        }

        private static void BuildRune(Transform inventory, string id, Type type, float cooldown, Artifact.DescriptionTags[] tags)
        {
            var go = new GameObject(id);
            go.transform.SetParent(inventory, false);
            var rune = (Artifact)go.AddComponent(type);
            Engine.SetField(rune, "displayName", Words(id + "_name"));
            Engine.SetField(rune, "description", Words(id + "_description"));
            Engine.SetField(rune, "icon", Engine.BlankSprite(id));
            Engine.SetField(rune, "type", RewardKind.Rune);
            Engine.SetField(rune, "cooldown", cooldown);
            rune.tags = new List<Artifact.DescriptionTags>(tags ?? new Artifact.DescriptionTags[0]);
        }

        /// <summary>What the runes spawn, hit with or apply, set on the runes that have such fields.</summary>
        private static void SetRuneFields(Transform inventory, Fjor player)
        {
            T Rune<T>(string id) where T : Artifact => inventory.Find(id).GetComponent<T>();
            var playerCenter = player.transform.Find("Center");
            var enemies = (LayerMask)LayerMask.GetMask("Enemy", "Damageable");

            var wave = Rune<ArtifactDamageWave>("DamageWave");
            Engine.SetField(wave, "aoe", AreaPrefab("DamageWaveArea", new Vector2(80f, 40f), new Vector2(40f, 20f), WaveDamage, 1f));
            Engine.SetField(wave, "origin", player.transform);
            Engine.SetField(wave, "delay", WaveDelay);

            // The dash's hit area rides with the player; the dash stat's onReduced (a dash spent) opens it.
            var dash = Rune<ArtifactDashDamage>("DashDamage");
            var dashArea = Area("DashHitArea", dash.transform, new Vector2(40f, 36f), new Vector2(0f, 18f), 1);
            Engine.SetField(dashArea, "hitDealer", (Combatant)player);
            Engine.SetField(dash, "hitArea", dashArea);
            player.GetComponent<PlayerDashStat>().onReduced.AddPersistentCall((Action)dash.Trigger);

            var fire = new GameObject("FireFX");
            fire.AddComponent<AutoDestroy>().duration = new MinMaxRange(1f, 1f);
            Rune<ArtifactFireOnStun>("FireOnStun").prefab = Engine.MakePrefab(fire);

            Engine.SetField(Rune<ArtifactIceOnDamageTaken>("IceOnDamageTaken"), "projectile", Projectile("IceShard", 2));
            var swap = Rune<ArtifactSwapBuff>("SwapBuff");
            Engine.SetField(swap, "swordProjectile", Projectile("SwordBlade", 3));
            // The player's spear blade gives the dash back when it hits, once DashRestoreAfterCombo is learned.
            var spear = Projectile("SpearBlade", 3);
            var resetter = spear.gameObject.AddComponent<PlayerSpearProjectileDashResetter>();
            spear.GetComponent<AreaOfEffect>().OnAppliedHit.AddPersistentCall((Action)resetter.Do);
            Engine.SetField(swap, "spearProjectile", spear);

            var lightning = Rune<ArtifactLightningOnHit>("LightningOnHit");
            lightning.targetMask = enemies;
            var bolt = new GameObject("LightningFX");
            bolt.AddComponent<AutoDestroy>().duration = new MinMaxRange(.5f, .5f);
            lightning.fxPrefab = bolt.AddComponent<GenericEffect>();
            Engine.MakePrefab(bolt);
            lightning.boltHit = LevelScene.MakeHit("BoltHit", lightning.transform, 1);

            Engine.SetField(Rune<ArtifactManaRegen>("ManaRegen"), "regen", new StatChangeOverTimeSettings(true, ManaRegenPerTick, .1f));
            Engine.SetField(Rune<ArtifactManaOnSkill>("ManaOnSkill"), "regen", new StatChangeOverTimeSettings(true, ManaRegenPerTick, .1f));
            Engine.SetField(Rune<ArtifactManaGainIncrease>("ManaGainIncrease"), "regen",
                new StatChangeOverTimeSettings(true, ManaGainIncreasePerTick, .1f));

            var stunAll = Rune<ArtifactStunAllOnLowLife>("StunAllOnLowLife");
            var overlay = LevelScene.Child<ScreenOverlayEffect>(stunAll.transform, "ScreenOverlay");
            Engine.SetField(overlay, "color", Color.white);
            Engine.SetField(overlay, "curve", AnimationCurve.EaseInOut(0, 1, 1, 0));
            Engine.SetField(stunAll, "screenOverlay", overlay);

            Engine.SetField(Rune<ArtifactStunOnce>("StunOnce"), "extraHit", LevelScene.MakeHit("ExtraHit", inventory.Find("StunOnce"), 1));
        }

        /// <summary>An area on the Trigger layer that hits the enemies it overlaps for the player.</summary>
        private static AreaOfEffect Area(string name, Transform parent, Vector2 size, Vector2 offset, int damage)
        {
            var go = new GameObject(name) { layer = LevelScene.Layer("Trigger") };
            go.transform.SetParent(parent, false);
            var box = go.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = size;
            box.offset = offset;
            go.AddComponent<Hit>().damage = damage;
            var area = go.AddComponent<AreaOfEffect>();
            Engine.SetField(area, "targetLayers", (LayerMask)LayerMask.GetMask("Enemy", "Damageable"));
            Engine.SetField(area, "faction", Faction.Player);
            return area;
        }

        /// <summary>An area prefab that starts hitting as it appears and is gone after the given seconds.</summary>
        private static Hit AreaPrefab(string name, Vector2 size, Vector2 offset, int damage, float lifetime)
        {
            var area = Area(name, null, size, offset, damage);
            Engine.SetField(area, "startDetectingAutomatically", true);
            area.gameObject.AddComponent<AutoDestroy>().duration = new MinMaxRange(lifetime, lifetime);
            Engine.MakePrefab(area.gameObject);
            return area.GetComponent<Hit>();
        }

        /// <summary>A projectile prefab of the player's side: it flies at its speed and hits the first enemy it meets.</summary>
        private static ProjectileBase Projectile(string name, int damage)
        {
            var go = new GameObject(name) { layer = LevelScene.Layer("Projectile") };
            var body = go.AddComponent<Rigidbody2D>();
            body.bodyType = RigidbodyType2D.Kinematic;
            body.gravityScale = 0;
            var box = go.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(12f, 12f);
            go.AddComponent<Hit>().damage = damage;
            var area = go.AddComponent<AreaOfEffect>();
            Engine.SetField(area, "targetLayers", (LayerMask)LayerMask.GetMask("Enemy", "Damageable"));
            Engine.SetField(area, "faction", Faction.Player);
            Engine.SetField(area, "startDetectingAutomatically", true);
            go.AddComponent<AutoDestroy>().duration = new MinMaxRange(2f, 2f);
            var projectile = go.AddComponent<ProjectileSimple>();
            Engine.SetField(projectile, "initialVelocity", new MinMaxRange(300f, 300f));
            Engine.SetField(projectile, "maxVelocity", 300f);
            Engine.MakePrefab(go);
            return projectile;
        }

        // ---------------------------------------------------------------- pickups

        /// <summary>A rune pickup, named as the code names it (RuneCollect_ID); touching it collects the rune with its hint.</summary>
        private static void BuildRunePickup(string id, Vector2 position)
        {
            var go = new GameObject("RuneCollect_" + id);
            go.transform.position = position;
            var pickup = go.AddComponent<CollectibleRune>();
            Engine.SetField(pickup, "artifactID", id);
            Engine.SetField(pickup, "collectHint", LevelScene.MakeHint("RuneCollectHint_" + id, "hint_new_rune", null, playSound: true, playVFX: true));
            var trigger = LevelScene.PlayerTrigger(go.transform, new Vector2(20, 20), null, null);
            trigger.onFirstEnter.AddPersistentCall((Action)pickup.Collect);
            LevelScene.SavedPickup(go, trigger);
        }

        private static void BuildRuneSlotPickup(Vector2 position)
        {
            var go = new GameObject("RuneSlot");
            go.transform.position = position;
            var pickup = go.AddComponent<CollectibleRuneSlot>();
            Engine.SetField(pickup, "displayName", Words("rune_slot"));
            Engine.SetField(pickup, "description", Words("rune_slot_description"));
            Engine.SetField(pickup, "type", RewardKind.RuneSlot);
            var trigger = LevelScene.PlayerTrigger(go.transform, new Vector2(20, 20), null, null);
            trigger.onFirstEnter.AddPersistentCall((Action)pickup.Collect);
            LevelScene.SavedPickup(go, trigger);
        }
    }
}
