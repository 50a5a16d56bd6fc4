using Host;
using NUnit.Framework;
using StandIn;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// The level's remaining scene components: the arena's start moves its map icon to state 1, which the map then
    /// shows (and keeps after a restart); the mirror camera stays off while no water mirror is visible.
    /// </summary>
    public class LevelExtrasTests : ProfileFixture
    {
        // A slot no other test uses; DeleteProfile also clears slot + 10.
        protected override int Slot => 501;

        [SetUp]
        public void RegisterTheScenes()
        {
            Scenes.Register();
        }

        private static void StartAt(Vector2 place)
        {
            LevelManager.LoadAtLastCheckpoint();
            Engine.Step(10);
            LevelManager.Player.Movement.SetPosition(place);
            Engine.Step(5);
        }

        [Test]
        public void StartingTheArenaMarksItOnTheMapForGood()
        {
            StartAt(TrialsPart.ShrinePosition);
            Program.Run("press m 10");
            StringAssert.DoesNotContain("Arena", Program.Screen());
            Program.Run("press m 10");

            Program.Run("press k 10");
            Program.Run("press enter 90");
            Assert.AreEqual(LevelExtrasPart.ArenaIconState, PlayerProfile.Current.mapIconPositions[LevelExtrasPart.ArenaIconID]);

            SaveSystem.SetCurrentProfile(Slot);
            StartAt(LevelScene.CheckpointPosition);
            Program.Run("press m 10");
            StringAssert.Contains("Arena", Program.Screen());
        }

        [Test]
        public void TheMirrorCameraIsOffWhileNoWaterMirrorIsVisible()
        {
            StartAt(LevelScene.CheckpointPosition);
            Assert.IsFalse(GameObject.Find("MirrorCamera").GetComponent<Camera>().enabled);
        }
    }
}
