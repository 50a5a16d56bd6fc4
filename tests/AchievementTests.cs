/*
 * Checks that the AchievementManager unlocks achievements from skill allocations, world flags,
 * rune pickups and collected money, and that the unlocks and the money count reach the achievement
 * file and are read back in a later session. SetUp isolates each test with a fresh temporary
 * working directory, a reset engine and an emptied profile slot that holds 23 of the 25 runes,
 * then builds the level with StartSession. TearDown undoes those steps. A test may call
 * StartSession again to play a restart, after which the manager's state comes only from the file.
 * Tests send events through EventCenter or call components directly, then compare the in-memory
 * AchievementManager.prf with SaveSystem.GetAchievements().
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using NUnit.Framework;
using StandIn;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// The AchievementManager as a level holds it: every achievement field set to an asset named after it, beside the
    /// skill tree (the spear and one spell) and the rune inventory (25 runes). The achievement file is shared by all
    /// profiles, so each test runs in its own empty working directory (the persistent data path lies under it).
    /// Steam is not running (stand-in), so every store call is skipped.
    /// </summary>
    public class AchievementTests
    {
        /// <summary>
        /// Profile slot used only by these tests; SetUp and TearDown both delete it, so a slot left
        /// behind by a failed run still starts empty.
        /// </summary>
        private const int Slot = 61;
        private string _previousDirectory;
        private string _runDirectory;
        /// <summary>
        /// The first 25 concrete Artifact subclass names in ordinal order; SetUp marks indexes 0 to
        /// 22 as collected, which leaves 23 and 24 for the rune test. With fewer than 25 such types
        /// the array is shorter and _runes[24] throws.
        /// </summary>
        private string[] _runes;

        [SetUp]
        public void SetUp()
        {
            // The working directory changes before the engine and the save system are touched, so
            // every file they write lands in this test's own folder; the test ID keeps the folders
            // of different tests apart.
            _previousDirectory = Directory.GetCurrentDirectory();
            _runDirectory = Path.Combine(Path.GetTempPath(), "achievements-" + TestContext.CurrentContext.Test.ID);
            Directory.CreateDirectory(_runDirectory);
            Directory.SetCurrentDirectory(_runDirectory);
            Engine.Reset();
            Engine.RethrowExceptions = true;
            // Deleting before selecting means the slot starts with no profile or artifacts from an
            // earlier run.
            SaveSystem.DeleteProfile(Slot);
            SaveSystem.SetCurrentProfile(Slot);
            _runes = typeof(Artifact).Assembly.GetTypes()
                .Where(t => t.IsSubclassOf(typeof(Artifact)) && !t.IsAbstract)
                .Select(t => t.Name).OrderBy(n => n, StringComparer.Ordinal).Take(25).ToArray();
            // All runes but the last two were collected earlier in this profile.
            foreach (string rune in _runes.Take(23))
            {
                PlayerProfile.Current.artifacts[rune] = new ItemSavableData(false, true, false, -1);
            }
            // StartSession comes last so the level is built over a profile that already holds the
            // 23 runes.
            StartSession();
        }

        [TearDown]
        public void TearDown()
        {
            // prf is static and outlives the destroyed objects, so it is cleared by hand;
            // otherwise the next test's manager would start from this test's unlocks.
            Engine.Reset();
            Engine.RethrowExceptions = false;
            AchievementManager.prf = null;
            SaveSystem.DeleteProfile(Slot);
            // The old directory is restored before the delete because on Windows a process cannot
            // remove its own current working directory.
            Directory.SetCurrentDirectory(_previousDirectory);
            Directory.Delete(_runDirectory, true);
        }

        /// <summary>A level loaded afresh, as after starting the game again: the achievements are read from the file.</summary>
        private void StartSession()
        {
            // Clearing the static prf is what makes a second call behave like a restarted game:
            // the new manager has no state left over and must fill prf from disk.
            Engine.Reset();
            AchievementManager.prf = null;
            Engine.Build(() =>
            {
                var tree = new GameObject("SkillTree").AddComponent<SkillTree>();
                Child<Skill>(tree.transform, "WeaponSpear");
                Engine.SetField(Child<Skill>(tree.transform, "Firestorm"), "spell", true);
                var inventory = new GameObject("Artifacts").AddComponent<ArtifactInventory>();
                foreach (string rune in _runes)
                {
                    // Assembly.GetType with a plain type name finds only types declared outside
                    // any namespace, so each rune child gets its component only if its type is
                    // declared that way.
                    Child(inventory.transform, rune, typeof(Artifact).Assembly.GetType(rune));
                }
                var manager = new GameObject("AchievementManager").AddComponent<AchievementManager>();
                foreach (FieldInfo field in typeof(AchievementManager).GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                             .Where(f => f.FieldType == typeof(Achievement)))
                {
                    var achievement = ScriptableObject.CreateInstance<Achievement>();
                    achievement.name = field.Name;
                    // Only the two money achievements carry a value: the thresholds of 100 and 300
                    // that the money test counts against.
                    achievement.value = field.Name == "getMoney1" ? 100 : field.Name == "getMoney2" ? 300 : 0;
                    Engine.SetField(manager, field.Name, achievement);
                }
            });
            // Start waits a frame before it loads the profile and listens.
            Engine.Step(2);
        }

        [Test]
        public void AllocatingTheSpearUnlocksItsAchievementAndWritesItToTheAchievementFile()
        {
            EventCenter.Invoke(new SkillAllocatedEvent("WeaponSpear"));

            // AreEquivalent also proves nothing else unlocked; with only 23 of 25 runes held, the
            // rune achievement must stay locked.
            CollectionAssert.AreEquivalent(new[] { "getSpear" }, AchievementManager.prf.unlockedIDs);
            CollectionAssert.AreEquivalent(new[] { "getSpear" }, SaveSystem.GetAchievements().unlockedIDs);
        }

        [Test]
        public void AnAchievementUnlockedInAnEarlierSessionIsNotUnlockedAgain()
        {
            EventCenter.Invoke(new SkillAllocatedEvent("WeaponSpear"));
            // The second session reads getSpear back from the file before the same skill event is
            // sent again.
            StartSession();
            Assert.IsTrue(AchievementManager.prf.unlockedIDs.Contains("getSpear"));

            string output = Capture(() => EventCenter.Invoke(new SkillAllocatedEvent("WeaponSpear")), out _);

            StringAssert.DoesNotContain("Achievement Unlocked!", output);
        }

        [Test]
        public void UnlockedIDsStillIgnoreCaseAfterALoad()
        {
            EventCenter.Invoke(new SkillAllocatedEvent("WeaponSpear"));
            StartSession();

            // The upper-case lookup shows that the collection rebuilt from the file compares IDs
            // without regard to case.
            Assert.IsTrue(AchievementManager.prf.unlockedIDs.Contains("GETSPEAR"));
        }

        [Test]
        public void UnlockingWithoutTheStoreRunningIsLoggedOnceAndRaisesNoWarningOrError()
        {
            string output = Capture(() =>
            {
                // The flag and the event use different casing, yet the unlock must still be logged
                // only once.
                PlayerProfile.AddWorldFlag("Game_Complete");
                EventCenter.Invoke(new FlagAddedEvent("GAME_COMPLETE"));
            }, out string errors);

            Assert.IsTrue(AchievementManager.prf.unlockedIDs.Contains("finishGame"));
            // Splitting on the message yields one more piece than it has occurrences; one message
            // gives two pieces, so the count is 1.
            Assert.AreEqual(1, output.Split("Achievement Unlocked! finishGame").Length - 1);
            // An empty string means nothing at all was written to Console.Error while unlocking.
            Assert.AreEqual("", errors);
        }

        [Test]
        public void TheGuardiansCountAsKilledOnlyWhenTheSecondStatueIsComplete()
        {
            // Only this order is tested: right statue first, then left.
            PlayerProfile.AddWorldFlag("CataStatueRightComplete");
            Assert.IsFalse(AchievementManager.prf.unlockedIDs.Contains("killCataGuardians"));

            PlayerProfile.AddWorldFlag("CataStatueLeftComplete");
            Assert.IsTrue(AchievementManager.prf.unlockedIDs.Contains("killCataGuardians"));
        }

        [Test]
        public void CollectingTheTwentyFifthRuneUnlocksAllRunes()
        {
            // Index 23 is the 24th rune, one short of all 25.
            CollectRune(_runes[23]);
            Assert.IsFalse(AchievementManager.prf.unlockedIDs.Contains("getAllRunes"));

            CollectRune(_runes[24]);
            Assert.IsTrue(AchievementManager.prf.unlockedIDs.Contains("getAllRunes"));
            Assert.IsTrue(SaveSystem.GetAchievements().unlockedIDs.Contains("getAllRunes"));
        }

        [Test]
        public void CollectedMoneyAddsUpToEachThresholdAndACheckpointSaveWritesTheCount()
        {
            Checkpoint checkpoint = null;
            Engine.Build(() => checkpoint = new GameObject("Checkpoint").AddComponent<Checkpoint>());

            // The running total goes 60, then 120, which passes getMoney1's 100 but not
            // getMoney2's 300, then 150.
            EventCenter.Invoke(new CurrencyCollectedEvent(60));
            Assert.IsFalse(AchievementManager.prf.unlockedIDs.Contains("getMoney1"));
            EventCenter.Invoke(new CurrencyCollectedEvent(60));
            Assert.AreEqual((true, false), (AchievementManager.prf.unlockedIDs.Contains("getMoney1"), AchievementManager.prf.unlockedIDs.Contains("getMoney2")));
            EventCenter.Invoke(new CurrencyCollectedEvent(30));
            // The file still holds 120, the total when getMoney1 unlocked, so a pickup alone does
            // not rewrite the count; the checkpoint interaction below writes 150.
            Assert.AreEqual(120, SaveSystem.GetAchievements().moneyCollected);

            checkpoint.Interact();
            Assert.AreEqual(150, SaveSystem.GetAchievements().moneyCollected);
        }

        private static void CollectRune(string id)
        {
            CollectibleRune pickup = null;
            Engine.Build(() => pickup = new GameObject("RuneCollect_" + id).AddComponent<CollectibleRune>());
            // The ID is set once the object is built, so it is in place before Collect runs.
            Engine.SetField(pickup, "artifactID", id);
            pickup.Collect();
        }

        private static string Capture(Action action, out string errors)
        {
            TextWriter previousOut = Console.Out, previousError = Console.Error;
            var output = new StringWriter();
            var error = new StringWriter();
            Console.SetOut(output);
            Console.SetError(error);
            // Output and errors are redirected for the action only; finally restores both consoles
            // even if the action throws, and the captured text is read afterwards.
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(previousOut);
                Console.SetError(previousError);
            }
            errors = error.ToString();
            return output.ToString();
        }

        private static T Child<T>(Transform parent, string name) where T : Component => (T)Child(parent, name, typeof(T));

        private static Component Child(Transform parent, string name, Type type)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent);
            return go.AddComponent(type);
        }
    }
}
