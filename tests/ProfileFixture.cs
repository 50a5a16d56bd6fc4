using Combat;
using NUnit.Framework;
using StandIn;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// A fixture whose tests each start on a fresh engine with a new profile in its own save slot, with errors in the
    /// game's code failing the test; the slot's files are deleted after each test.
    /// </summary>
    public abstract class ProfileFixture
    {
        protected abstract int Slot { get; }

        [SetUp]
        public void StartWithANewProfile()
        {
            Engine.Reset();
            Engine.RethrowExceptions = true;
            SaveSystem.DeleteProfile(Slot);
            SaveSystem.SetCurrentProfile(Slot);
        }

        [TearDown]
        public void DeleteTheProfile()
        {
            Engine.Reset();
            Engine.RethrowExceptions = false;
            SaveSystem.DeleteProfile(Slot);
        }

        /// <summary>The first level, loaded from the slot's profile as the start loads it, and its player.</summary>
        protected static Fjor StartLevel()
        {
            Host.Scenes.Register();
            LevelManager.LoadAtLastCheckpoint();
            Engine.Step(10);
            return LevelManager.Player;
        }

        /// <summary>
        /// The LevelManager and its player, built inactive: the game's code only looks them up here.
        /// </summary>
        protected static Fjor InactiveLevelPlayer()
        {
            var player = new GameObject("Player");
            player.SetActive(false);
            player.AddComponent<Fury>();
            var fjor = player.AddComponent<Fjor>();
            var level = new GameObject("LevelManager");
            level.SetActive(false);
            Engine.SetField(level.AddComponent<LevelManager>(), "player", fjor);
            return fjor;
        }
    }
}
