using System.IO;
using Host;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game.Tests
{
    /// <summary>
    /// The title's options, used with the keys as a player uses them: Options, Graphics, then right on Show FPS turns
    /// the FPS counter on and writes it to the preferences file.
    /// </summary>
    public class OptionsTests
    {
        private string _previousDirectory;
        private string _runDirectory;

        [SetUp]
        public void SetUp()
        {
            // Application.persistentDataPath lies under the working directory: each run gets an empty one.
            _previousDirectory = Directory.GetCurrentDirectory();
            _runDirectory = Path.Combine(Path.GetTempPath(), "options-" + TestContext.CurrentContext.Test.ID);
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
        public void ShowFPSTurnedOnInGraphicsOptionsIsSaved()
        {
            Scenes.Register();
            SceneManager.LoadScene(Scenes.First);
            Engine.Step(10);
            Assert.IsFalse(PlayerPreferences.showFPS);

            foreach (string line in new[] { "press downArrow", "press enter", "press downArrow", "press enter", "press downArrow" })
            {
                Assert.IsNull(Program.Run(line));
            }
            StringAssert.Contains("selected: Show FPS", Program.Screen());

            Assert.IsNull(Program.Run("press rightArrow"));
            StringAssert.Contains("Show FPS | On", Program.Screen());
            Assert.IsTrue(PlayerPreferences.showFPS);
            var prefs = JObject.Parse(File.ReadAllText(Path.Combine(Application.persistentDataPath, "prefs.prs")));
            Assert.IsTrue((bool)prefs["showFPS"]);

            Assert.IsNull(Program.Run("press escape"));
            StringAssert.Contains("selected: Graphics", Program.Screen());
        }
    }
}
