using Host;
using NUnit.Framework;
using StandIn;
using UnityEngine.SceneManagement;
using Zalvavia.Input;

namespace Game.Tests
{
    /// <summary>
    /// The UI helpers as the menus join them: the key binds menu's duplicate-bind popup refuses a key another action
    /// reads unless the player keeps it.
    /// </summary>
    public class UIHelpersTests
    {
        [SetUp]
        public void SetUp()
        {
            Engine.Reset();
            Engine.RethrowExceptions = true;
            Engine.ReleaseAll();
            Scenes.Register();
            SceneManager.LoadScene(Scenes.First);
            Engine.Step(10);
        }

        [TearDown]
        public void TearDown()
        {
            InputProvider.InputAsset.RemoveAllBindingOverrides();
            Engine.RethrowExceptions = false;
            Engine.Reset();
        }

        [Test]
        public void ARebindOntoABoundKeyIsRevertedUnlessKept()
        {
            // Options, Keyboard binds (the fifth entry), Jump, then Attack's key J.
            foreach (string line in new[] { "press downArrow", "press enter 30", "press downArrow", "press downArrow",
                         "press downArrow", "press downArrow", "press enter 30", "press enter", "press j" })
            {
                Assert.IsNull(Program.Run(line));
            }
            StringAssert.Contains("already bound", Program.Screen());
            StringAssert.Contains("selected: Revert", Program.Screen());
            Program.Run("press enter 30");
            StringAssert.Contains("Jump | Space", Program.Screen());

            foreach (string line in new[] { "press enter", "press j", "press leftArrow", "press enter 30" })
            {
                Program.Run(line);
            }
            StringAssert.Contains("Jump | J", Program.Screen());
        }
    }
}
