/*
 * Each test starts from the fresh profile that ProfileFixture gives slot 281, and builds its scene
 * through StartAt. It then drives the player with Program.Run key presses, holds and waits.
 * Results are read from LevelManager's active scene and player position, from the screen text and
 * from the profile. Profile fields set before StartAt shape the level it loads.
 */
using Host;
using NUnit.Framework;
using StandIn;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// The places: the first level's east edge and its door lead to the second level and back, arriving at the twin
    /// entrance with the new region's title; a teleporter puts the player at the other one; a marker placed on the
    /// map is saved with the profile, and the map reveals the chunk the player is in; travel from the map to a visited checkpoint needs CPTeleport.
    /// </summary>
    public class PlacesTests : ProfileFixture
    {
        protected override int Slot => 281;

        [SetUp]
        public void RegisterScenes() => Scenes.Register();

        /// <summary>
        /// The level is loaded from the current profile, so profile edits made just before this
        /// call decide where it starts. The two frames after the move let triggers at the new place
        /// react before the caller asserts.
        /// </summary>
        private static Fjor StartAt(Vector2 position)
        {
            LevelManager.LoadAtLastCheckpoint();
            // Past the second in which the entrances keep their triggers off.
            Engine.Step(70);
            LevelManager.Player.Movement.SetPosition(position);
            Engine.Step(2);
            return LevelManager.Player;
        }

        [Test]
        public void EdgeAndDoorLeadToTheSecondLevelAndBack()
        {
            // The player starts 20 units east of the edge point and holds right for 10 frames. The
            // 70 waited frames give the scene switch time to finish.
            StartAt(PlacesPart.EdgeEastPosition + new Vector2(20, 0));
            Program.Run("hold rightArrow 10");
            Program.Run("wait 70");
            Assert.That(LevelManager.ActiveSceneID, Is.EqualTo(SecondLevel.SceneID));
            // Edge arrivals are checked only to within 10 units here and 20 on the way back, while
            // the door arrival below must match to 0.01.
            Assert.That(LevelManager.Player.transform.position.x, Is.EqualTo(SecondLevel.EdgeWestPosition.x).Within(10));
            Assert.That(Program.Screen(), Does.Contain("The Hollow"));

            Program.Run("hold leftArrow 30");
            Program.Run("wait 5");
            Assert.That(LevelManager.ActiveSceneID, Is.EqualTo(LevelManager.NewGameSceneID));
            Assert.That(LevelManager.Player.transform.position.x, Is.EqualTo(PlacesPart.EdgeEastPosition.x).Within(20));

            // The player is placed on the door itself, and a press of k uses it.
            LevelManager.Player.Movement.SetPosition(PlacesPart.DoorFieldsPosition);
            Program.Run("wait 2");
            Program.Run("press k 5");
            Assert.That(LevelManager.ActiveSceneID, Is.EqualTo(SecondLevel.SceneID));
            Assert.That(LevelManager.Player.transform.position.x, Is.EqualTo(SecondLevel.DoorHollowPosition.x).Within(.01f));
            // EquivalentTo also counts entries, so each scene must be listed exactly once after
            // two trips into the second level.
            Assert.That(PlayerProfile.Current.visitedScenes, Is.EquivalentTo(new[] { LevelManager.NewGameSceneID, SecondLevel.SceneID }));
        }

        [Test]
        public void TeleporterPutsThePlayerAtTheOther()
        {
            // The player starts 40 units west of and 1 unit below the west teleporter, and walks
            // into it within 20 frames.
            var player = StartAt(PlacesPart.TeleporterWestPosition - new Vector2(40, 1));
            Program.Run("hold rightArrow 20");
            Assert.That(player.transform.position.x, Is.EqualTo(PlacesPart.TeleporterEastPosition.x).Within(20));
            Assert.That(player.transform.position.y, Is.EqualTo(0).Within(.01f));
        }

        [Test]
        public void MarkerPlacedOnTheMapIsSavedWithTheProfile()
        {
            StartAt(LevelScene.CheckpointPosition);
            Program.Run("press m 10");
            Program.Run("press j 10");
            Assert.That(Program.Screen(), Does.Contain("Dreaming Fields | You").And.Contain("Mark"));
            Assert.That(PlayerProfile.Current.visitedMapChunks, Is.EquivalentTo(new[] { "prologuedream.west" }));
            Program.Run("press m 10");
            Assert.That(Program.Screen(), Does.Not.Contain("You"));
            // The count is read from the profile the slot returns, not from PlayerProfile.Current.
            Assert.That(SaveSystem.GetProfile(Slot).mapMarkers, Has.Count.EqualTo(1));
        }

        [Test]
        public void TravelFromTheMapNeedsCPTeleport()
        {
            // With both checkpoints visited and the latest one in the second level, the map offers
            // the first level's checkpoint. Without CPTeleport, choosing it leaves the scene
            // unchanged.
            var profile = PlayerProfile.Current;
            profile.sceneOfLatestCheckpoint = SecondLevel.SceneID;
            profile.visitedCheckpoints.AddRange(new[] { LevelManager.NewGameSceneID, SecondLevel.SceneID });
            profile.visitedScenes.Add(LevelManager.NewGameSceneID);
            StartAt(SecondLevel.CheckpointPosition);
            Program.Run("press m 10");
            Program.Run("hold leftArrow 40");
            Program.Run("press enter 60");
            Assert.That(LevelManager.ActiveSceneID, Is.EqualTo(SecondLevel.SceneID));
            Program.Run("press m 10");

            // CPTeleport learned, through the profile.
            profile.skillDatas["CPTeleport"] = new ItemSavableData(false, true, false);
            // The same profile object was edited, so this restart sees the learned skill.
            StartAt(SecondLevel.CheckpointPosition);
            Program.Run("press m 10");
            Program.Run("hold leftArrow 40");
            Program.Run("press enter 10");
            // Travel begins with the player's state machine in TP_OUT, and the scene changes only
            // after 50 more frames.
            Assert.That(LevelManager.Player.FSMOwner.graph.currentState.name, Is.EqualTo("TP_OUT"));
            Program.Run("wait 50");
            Assert.That(LevelManager.ActiveSceneID, Is.EqualTo(LevelManager.NewGameSceneID));
            Assert.That(LevelManager.Player.transform.position.x, Is.EqualTo(LevelScene.CheckpointPosition.x).Within(.01f));
        }
    }
}
