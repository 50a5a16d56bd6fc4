/*
 * Tests of SaveSystem against the real files under Application.persistentDataPath: profile slots
 * and their backup, the preferences file and the achievements file. They also cover the
 * PlayerProfile rules for completion, world flags and copying. Clean runs before and after every
 * test, deleting both slots through DeleteProfile and the other files by path, so each test starts
 * with no files and leaves none. Paths are built here from SaveSystem.savePrefix so a test can
 * delete or damage a file without going through SaveSystem.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NUnit.Framework;
using UnityEngine;

namespace Game.Tests
{
    public class SaveSystemTests
    {
        // Slots no other test or the game's own tests use; DeleteProfile also clears slot + 10.
        private const int Slot = 41;
        /// <summary>
        /// Shows that one slot's files do not leak into another, and serves as the new id of a
        /// copy.
        /// </summary>
        private const int OtherSlot = 42;

        /// <summary>
        /// Must match the name SaveSystem writes, or the deletes and writes here miss the real
        /// file.
        /// </summary>
        private static string SlotPath(int slot) => Application.persistentDataPath + "/save_" + SaveSystem.savePrefix + slot + ".sav";
        private static string PrefsPath => Application.persistentDataPath + "/prefs.prs";
        private static string AchievementsPath => Application.persistentDataPath + "/achievs.prs";

        [SetUp]
        public void SetUp() => Clean();

        [TearDown]
        public void TearDown() => Clean();

        private static void Clean()
        {
            SaveSystem.DeleteProfile(Slot);
            SaveSystem.DeleteProfile(OtherSlot);
            // Deleted by path, since this is where an unreadable save is set aside.
            File.Delete(SlotPath(Slot) + ".invalid");
            File.Delete(PrefsPath);
            File.Delete(AchievementsPath);
        }

        // ---------------------------------------------------------------- slots

        [Test]
        public void SelectingAnEmptySlotMakesAndSavesANewProfileForIt()
        {
            SaveSystem.SetCurrentProfile(Slot);

            Assert.AreEqual(Slot, SaveSystem.CurrentProfile.ID);
            PlayerProfile saved = SaveSystem.GetProfile(Slot);
            Assert.IsNotNull(saved);
            Assert.AreEqual(Slot, saved.ID);
            // Creating one slot writes nothing for another.
            Assert.IsNull(SaveSystem.GetProfile(OtherSlot));
        }

        [Test]
        public void ASavedProfileIsReadBackWithItsValues()
        {
            SaveSystem.SetCurrentProfile(Slot);
            PlayerProfile p = SaveSystem.CurrentProfile;
            p.currency = 123;
            p.sceneOfLatestCheckpoint = "cave";
            p.FuryModeEffectA = Combat.FuryModeEffect.Lifesteal;
            p.worldFlags.Add("received_sword");
            p.skillDatas["Dash"] = new ItemSavableData(true, true, false, 2);
            // Vector2 and tuple keys must survive the round trip as well.
            p.mapMarkers[new Vector2(1.5f, -2f)] = 3;
            p.worldObjectsInteracted[Tuple.Create("chest", 4)] = 1;
            p.visitedScenes.Add("Forest");
            SaveSystem.SavePlayerProfile();

            PlayerProfile loaded = SaveSystem.GetProfile(Slot);

            // A separate object, so the values compared below came from disk.
            Assert.AreNotSame(p, loaded);
            Assert.AreEqual((Slot, 123, "cave"), (loaded.ID, loaded.currency, loaded.sceneOfLatestCheckpoint));
            Assert.AreEqual(Combat.FuryModeEffect.Lifesteal, loaded.FuryModeEffectA);
            CollectionAssert.AreEqual(new[] { "received_sword" }, loaded.worldFlags);
            Assert.AreEqual((true, true, 2), (loaded.skillDatas["Dash"].Equipped, loaded.skillDatas["Dash"].Collected, loaded.skillDatas["Dash"].EquipmentSlot));
            Assert.AreEqual(3, loaded.mapMarkers[new Vector2(1.5f, -2f)]);
            Assert.AreEqual(1, loaded.worldObjectsInteracted[Tuple.Create("chest", 4)]);
            Assert.IsTrue(loaded.visitedScenes.Contains("Forest"));
        }

        [Test]
        public void ReselectingTheLoadedSlotKeepsItsUnsavedChanges()
        {
            SaveSystem.SetCurrentProfile(Slot);
            PlayerProfile p = SaveSystem.CurrentProfile;
            p.currency = 50;

            SaveSystem.SetCurrentProfile(Slot);

            Assert.AreSame(p, SaveSystem.CurrentProfile);
            // The change was never saved, so the file still holds the 0 written when the slot was
            // created.
            Assert.AreEqual(0, SaveSystem.GetProfile(Slot).currency);
        }

        [Test]
        public void WithTheMainFileMissingThePreviousSaveIsReadFromTheBackup()
        {
            SaveSystem.SetCurrentProfile(Slot);
            SaveSystem.CurrentProfile.currency = 10;
            SaveSystem.SavePlayerProfile();
            SaveSystem.CurrentProfile.currency = 20;
            SaveSystem.SavePlayerProfile();

            // Only the main file is removed; the backup holds the save before the last, so 10
            // comes back and not 20.
            File.Delete(SlotPath(Slot));

            Assert.AreEqual(10, SaveSystem.GetProfile(Slot).currency);
        }

        [Test]
        public void DeleteProfileRemovesTheSlotItsBackupAndItsChallengeSlotAndDropsTheCurrentProfile()
        {
            // Slot + 10 is Slot's challenge slot; creating it first gives DeleteProfile something
            // there to remove.
            SaveSystem.SetCurrentProfile(Slot + 10);
            SaveSystem.SetCurrentProfile(Slot);
            SaveSystem.SavePlayerProfile();

            SaveSystem.DeleteProfile(Slot);

            Assert.IsNull(SaveSystem.CurrentProfile);
            Assert.IsNull(SaveSystem.GetProfile(Slot));
            Assert.IsNull(SaveSystem.GetProfile(Slot + 10));
        }

        [Test]
        public void AnUnreadableSaveIsSetAsideAndTheSlotStartsAfresh()
        {
            File.WriteAllText(SlotPath(Slot), "{ not json");

            SaveSystem.SetCurrentProfile(Slot);

            // The slot gets a fresh profile with 0 currency, the bad file is renamed with
            // .invalid, and a new save replaces it.
            Assert.AreEqual(0, SaveSystem.CurrentProfile.currency);
            Assert.IsTrue(File.Exists(SlotPath(Slot) + ".invalid"));
            Assert.IsNotNull(SaveSystem.GetProfile(Slot));
        }

        // ---------------------------------------------------------------- preferences and achievements

        [Test]
        public void PreferencesAreSavedAndReadBackAndAreNullWithoutAFile()
        {
            Assert.IsNull(SaveSystem.GetPreferences());

            SaveSystem.SavePreferences(new Dictionary<string, object> { { "musicVolume", 0.25f }, { "displayMode", "Window" }, { "showFPS", true } });
            Dictionary<string, object> prefs = SaveSystem.GetPreferences();

            // Values come back in text form and are parsed, so a float, a string and a bool each
            // survive.
            Assert.AreEqual(0.25f, float.Parse(prefs["musicVolume"].ToString()));
            Assert.AreEqual("Window", prefs["displayMode"].ToString());
            Assert.IsTrue(bool.Parse(prefs["showFPS"].ToString()));
        }

        [Test]
        public void AchievementsAreSavedAndReadBackWithoutTheirRuntimeCounters()
        {
            Assert.IsNull(SaveSystem.GetAchievements());
            var profile = new AchievementProfile { enemiesKilled = 12, perfectBlocksRecently = 3 };
            profile.unlockedIDs.Add("FirstBlood");

            SaveSystem.SaveAchievements(profile);
            AchievementProfile loaded = SaveSystem.GetAchievements();

            // enemiesKilled keeps 12, while perfectBlocksRecently is not stored and reads 0.
            Assert.AreEqual((12, 0), (loaded.enemiesKilled, loaded.perfectBlocksRecently));
            CollectionAssert.AreEquivalent(new[] { "FirstBlood" }, loaded.unlockedIDs);
        }

        // ---------------------------------------------------------------- profile rules

        [Test]
        public void CompletionCountsShardsArtifactsExtraSlotsCappedSkillPointsListedSkillsAndFlags()
        {
            // 25 skill points is above the cap of 20, and 3 slots counts as 2 extra.
            var p = new PlayerProfile(Slot)
            {
                manaShardsCollected = 4,
                lifeShardsCollected = 6,
                maxArtifactSlots = 3,
                skillPointsEverCollected = 25,
            };
            p.artifacts["a"] = new ItemSavableData(false, true, false);
            p.artifacts["b"] = new ItemSavableData(false, true, false);
            p.artifacts["c"] = new ItemSavableData(false, false, false);
            p.skillDatas["Dash"] = new ItemSavableData(false, true, false);
            p.skillDatas["Blink"] = new ItemSavableData(false, false, false);
            // Heal is collected but adds nothing, and some_other_flag below also adds nothing.
            p.skillDatas["Heal"] = new ItemSavableData(false, true, false);
            p.worldFlags.Add("witchdefeated");
            p.worldFlags.Add("some_other_flag");

            // 10 shards + 2 artifacts + 2 extra slots + 20 skill points + Dash + witchdefeated
            Assert.AreEqual(36, p.GetCompletion());
        }

        [Test]
        public void CompletionIsZeroWhileTheLatestCheckpointIsPrologueDream()
        {
            // Shards alone would count 9, but the prologue checkpoint forces 0.
            var p = new PlayerProfile(Slot) { lifeShardsCollected = 9, sceneOfLatestCheckpoint = "prologuedream" };

            Assert.AreEqual(0, p.GetCompletion());
        }

        [Test]
        public void AWorldFlagIsAddedOnceAndComparedLowercased()
        {
            SaveSystem.SetCurrentProfile(Slot);
            var heard = new List<string>();
            // Removed again before the asserts, so a failing assert cannot leave the listener
            // registered.
            void OnFlag(FlagAddedEvent e) => heard.Add(e.id);
            EventCenter.AddListener<FlagAddedEvent>(OnFlag);

            bool first = PlayerProfile.AddWorldFlag("WitchDefeated");
            // Differs only in case, so it counts as already present: the call returns false and no
            // second event is raised.
            bool again = PlayerProfile.AddWorldFlag("witchDEFEATED");

            EventCenter.RemoveListener<FlagAddedEvent>(OnFlag);
            Assert.AreEqual((true, false), (first, again));
            Assert.IsTrue(PlayerProfile.HasWorldFlag("WITCHDEFEATED"));
            // Stored in lower case, whatever case was passed.
            CollectionAssert.AreEqual(new[] { "witchdefeated" }, SaveSystem.CurrentProfile.worldFlags);
            CollectionAssert.AreEqual(new[] { "witchdefeated" }, heard);
        }

        [Test]
        public void RemovingAWorldFlagIgnoresCaseAndFailsForAMissingOne()
        {
            SaveSystem.SetCurrentProfile(Slot);
            PlayerProfile.AddWorldFlag("gate_open");

            Assert.IsTrue(PlayerProfile.RemoveWorldFlag("Gate_Open"));
            Assert.IsFalse(PlayerProfile.HasWorldFlag("gate_open"));
            Assert.IsFalse(PlayerProfile.RemoveWorldFlag("gate_open"));
        }

        [Test]
        public void ACopyTakesTheNewIdAndValuesWithCollectionsOfItsOwn()
        {
            var original = new PlayerProfile(Slot) { currency = 77, sceneOfLatestCheckpoint = "town" };
            original.worldFlags.Add("a");
            original.visitedScenes.Add("Town");

            var copy = new PlayerProfile(original, OtherSlot);
            copy.worldFlags.Add("b");

            Assert.AreEqual((OtherSlot, 77, "town"), (copy.ID, copy.currency, copy.sceneOfLatestCheckpoint));
            CollectionAssert.AreEqual(new[] { "a" }, original.worldFlags);
            CollectionAssert.AreEqual(new[] { "a", "b" }, copy.worldFlags);
            // Lookups in visitedScenes ignore case, so TOWN finds Town.
            Assert.IsTrue(copy.visitedScenes.Contains("TOWN"));
        }
    }
}
