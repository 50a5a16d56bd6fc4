using System.IO;
using Host;
using NUnit.Framework;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game.Tests
{
    /// <summary>
    /// The start's title scene, used with the keys as a player uses it: Start, then the first save slot, makes a new
    /// profile in that slot and loads the first level.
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

            Assert.IsNull(Program.Run("press enter 5"));
            Assert.IsNull(Program.Run("press enter 5"));
            Engine.Step(2);

            Assert.IsTrue(File.Exists(Path.Combine(Application.persistentDataPath, "save_r0.sav")));
            Assert.AreEqual(0, SaveSystem.CurrentProfile.ID);
            Assert.AreEqual(LevelManager.NewGameSceneID, SceneManager.GetActiveScene().name);
        }
    }
}
