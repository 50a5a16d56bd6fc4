/*
 * Tests register the scenes, load the first one (the title scene) and step it. They feed key lines
 * to Program.Run and assert that each returns null. They read the menu text from Program.Screen,
 * where the highlighted entry shows as "selected: ...". Save files and the preferences file are
 * checked on disk under Application.persistentDataPath. Each test gets its own temporary working
 * directory, created in SetUp and deleted in TearDown.
 */
using System.IO;
using Newtonsoft.Json.Linq;
using Host;
using NUnit.Framework;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game.Tests
{
    /// <summary>
    /// The start's title scene, used with the keys as a player uses it: Start, then the first save slot, makes a new
    /// profile in that slot and loads the first level; Options, Graphics, then right on Show FPS turns the FPS counter
    /// on and writes it to the preferences file; a save is deleted from its slot's X and the prompt's Yes; choosing a
    /// language shows the language note before the menu closes; Feedback opens the feedback menu with its form.
    /// </summary>
    public class TitleStartTests
    {
        private string _previousDirectory;
        private string _runDirectory;

        [SetUp]
        public void SetUp()
        {
            // Application.persistentDataPath lies under the working directory: each run gets an empty one.
            _previousDirectory = Directory.GetCurrentDirectory();
            // The directory is named by the test's id; one left by an earlier run is deleted
            // first, so the test starts empty.
            _runDirectory = Path.Combine(Path.GetTempPath(), "title-start-" + TestContext.CurrentContext.Test.ID);
            if (Directory.Exists(_runDirectory))
            {
                Directory.Delete(_runDirectory, true);
            }
            Directory.CreateDirectory(_runDirectory);
            Directory.SetCurrentDirectory(_runDirectory);
            Engine.Reset();
            Engine.ReleaseAll();
            Engine.Step(1);
        }

        [TearDown]
        public void TearDown()
        {
            Engine.Reset();
            // The old working directory is restored before the run directory is deleted, so the
            // process is not inside it.
            Directory.SetCurrentDirectory(_previousDirectory);
            Directory.Delete(_runDirectory, true);
        }

        [Test]
        public void NewGameInFirstSlotWritesProfileAndLoadsFirstLevel()
        {
            Scenes.Register();
            SceneManager.LoadScene(Scenes.First);
            Engine.Step(10);
            Assert.AreEqual(LevelManager.MainMenuSceneID, SceneManager.GetActiveScene().name);

            // The first enter picks Start and the second the first slot, which writes save_r0.sav
            // for profile 0.
            Assert.IsNull(Program.Run("press enter 5"));
            Assert.IsNull(Program.Run("press enter 5"));
            Engine.Step(2);

            Assert.IsTrue(File.Exists(Path.Combine(Application.persistentDataPath, "save_r0.sav")));
            Assert.AreEqual(0, SaveSystem.CurrentProfile.ID);
            Assert.AreEqual(LevelManager.NewGameSceneID, SceneManager.GetActiveScene().name);
        }

        [Test]
        public void DeletingASaveWithTheKeysLeavesItsSlotEmptyAndTheSlotsReachable()
        {
            Scenes.Register();
            SceneManager.LoadScene(Scenes.First);
            Engine.Step(10);
            // Making profiles 0 and 1 writes their saves, so the second slot's file, save_r1.sav,
            // exists.
            SaveSystem.SetCurrentProfile(0);
            SaveSystem.SetCurrentProfile(1);
            string saveFile = Path.Combine(Application.persistentDataPath, "save_r1.sav");
            Assert.IsTrue(File.Exists(saveFile));

            // Start, down to the second slot, right onto its X, enter to open the prompt, then
            // left onto Yes.
            foreach (string line in new[] { "press enter", "press downArrow", "press rightArrow", "press enter", "press leftArrow" })
            {
                Assert.IsNull(Program.Run(line));
            }
            StringAssert.Contains("selected: Yes", Program.Screen());
            Assert.IsNull(Program.Run("press enter"));

            Assert.IsFalse(File.Exists(saveFile));
            // After deleting, the emptied second slot stays selected, and up still reaches the
            // first slot.
            StringAssert.Contains("2. Empty", Program.Screen());
            StringAssert.Contains("selected: 2. Empty", Program.Screen());
            Assert.IsNull(Program.Run("press upArrow"));
            StringAssert.Contains("selected: 1. ", Program.Screen());
        }

        [Test]
        public void ChoosingALanguageShowsTheNoteAndItsOkClosesTheLanguagesMenu()
        {
            Scenes.Register();
            SceneManager.LoadScene(Scenes.First);
            Engine.Step(10);
            // Options, its first entry, down twice in the language list, choose that language,
            // then wait for the note's OK.
            foreach (string line in new[] { "press downArrow", "press enter", "press enter", "press downArrow", "press downArrow", "press enter", "press enter 10" })
            {
                Assert.IsNull(Program.Run(line));
            }
            StringAssert.Contains("selected: OK", Program.Screen());

            // OK returns to the Options entry Language, and the list of languages is no longer on
            // screen.
            Assert.IsNull(Program.Run("press enter"));
            StringAssert.Contains("selected: Language", Program.Screen());
            StringAssert.DoesNotContain("English | Russian", Program.Screen());
        }

        [Test]
        public void FeedbackOpensTheFeedbackMenuWithItsFormSelected()
        {
            Scenes.Register();
            SceneManager.LoadScene(Scenes.First);
            Engine.Step(10);
            // The title screen shows the application version.
            StringAssert.Contains("v." + Application.version, Program.Screen());
            foreach (string line in new[] { "press downArrow", "press downArrow", "press downArrow", "press enter" })
            {
                Assert.IsNull(Program.Run(line));
            }
            StringAssert.Contains("selected: Feedback form", Program.Screen());
            StringAssert.Contains("Discord", Program.Screen());
        }

        [Test]
        public void ShowFPSTurnedOnInGraphicsOptionsIsSaved()
        {
            Scenes.Register();
            SceneManager.LoadScene(Scenes.First);
            Engine.Step(10);
            Assert.IsFalse(PlayerPreferences.showFPS);

            // Options, Graphics, then down to Show FPS.
            foreach (string line in new[] { "press downArrow", "press enter", "press downArrow", "press enter", "press downArrow" })
            {
                Assert.IsNull(Program.Run(line));
            }
            StringAssert.Contains("selected: Show FPS", Program.Screen());

            Assert.IsNull(Program.Run("press rightArrow"));
            StringAssert.Contains("Show FPS | On", Program.Screen());
            Assert.IsTrue(PlayerPreferences.showFPS);
            // The setting is also written to prefs.prs as a JSON field showFPS.
            var prefs = JObject.Parse(File.ReadAllText(Path.Combine(Application.persistentDataPath, "prefs.prs")));
            Assert.IsTrue((bool)prefs["showFPS"]);

            // Escape leaves the Graphics menu and returns to its entry.
            Assert.IsNull(Program.Run("press escape"));
            StringAssert.Contains("selected: Graphics", Program.Screen());
        }
    }
}
