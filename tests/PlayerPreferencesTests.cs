/*
 * Tests of the player options. Each test builds a scene holding an FPS counter and a
 * PlayerPreferences whose four audio-group assets are injected by field name. It then checks the
 * static options, the groups' volumes, the screen and quality settings, and the preferences file
 * SaveSystem writes. Because the options are static, SetUp and TearDown both reset the engine and
 * delete the file. TearDown also starts once more without a file before putting Screen, vSync and
 * the target frame rate back by hand.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NUnit.Framework;
using StandIn;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// The options component with its four audio groups, and the FPS counter its loading switches, as a scene holds
    /// them. The options live in static fields, so every test starts from a known state and ends by restoring the
    /// defaults.
    /// </summary>
    public class PlayerPreferencesTests
    {
        /// <summary>
        /// Set only inside Start's build, so each Start replaces them with fresh groups; tests read
        /// them after a Start to see which volume reached which group.
        /// </summary>
        private AudioGroup _sound, _music, _ambience, _ui;

        /// <summary>
        /// Same file name that SaveSystemTests uses for preferences; removing it is what sends a
        /// Start down the defaults path.
        /// </summary>
        private static string PrefsPath => Application.persistentDataPath + "/prefs.prs";

        [SetUp]
        public void SetUp()
        {
            Engine.Reset();
            Engine.RethrowExceptions = true;
            // File.Delete does nothing when the file is absent, so this works on a first run with
            // no file yet.
            File.Delete(PrefsPath);
        }

        [TearDown]
        public void TearDown()
        {
            // A fresh start without a file puts every static option back to its default for later tests.
            Engine.Reset();
            File.Delete(PrefsPath);
            // This Start writes a file of defaults, so the engine and the file are cleared again
            // right after it.
            Start();
            Engine.Reset();
            File.Delete(PrefsPath);
            Engine.RethrowExceptions = false;
            // Loading options changes these engine-wide settings directly, as the load and
            // frame-rate tests show, so they are reset to fixed values for whatever runs next.
            Screen.SetResolution(1920, 1080, FullScreenMode.FullScreenWindow);
            QualitySettings.vSyncCount = 1;
            Application.targetFrameRate = -1;
        }

        private void Start()
        {
            // Every Start builds a new scene, so callers reset the engine between two Starts, as
            // StartOverAFileOfOtherOptions and TearDown do.
            Engine.Build(() =>
            {
                new GameObject("FPS").AddComponent<FPSCounter>();
                var prefs = new GameObject("Preferences").AddComponent<PlayerPreferences>();
                // The assets are set by field name, so renaming a serialized field breaks this
                // setup and not a single test.
                Engine.SetField(prefs, "soundAsset", _sound = ScriptableObject.CreateInstance<AudioGroup>());
                Engine.SetField(prefs, "musicAsset", _music = ScriptableObject.CreateInstance<AudioGroup>());
                Engine.SetField(prefs, "ambienceAsset", _ambience = ScriptableObject.CreateInstance<AudioGroup>());
                Engine.SetField(prefs, "uiAsset", _ui = ScriptableObject.CreateInstance<AudioGroup>());
            });
        }

        /// <summary>Starts once without a file, then again over a file of options that differ from every default.</summary>
        private void StartOverAFileOfOtherOptions()
        {
            // The first Start creates the file of defaults; the second reads the file saved
            // between them.
            Start();
            Engine.Reset();
            // Every value differs from a default the no-file test checks (e.g. sound 0.1 against
            // 0.4), so a passing load test proves the file was read.
            SaveSystem.SavePreferences(new Dictionary<string, object>
            {
                { "soundVolume", 0.1f }, { "musicVolume", 0.2f }, { "ambienceVolume", 0.3f },
                { "displayMode", "Window" }, { "frameRateMode", "Capped" },
                { "gameResolutionWidth", 1280 }, { "gameResolutionHeight", 720 },
                { "showTutorials", false }, { "screenshakeIntensity", 0 },
            });
            Start();
        }

        [Test]
        public void WithoutAFileTheDefaultsAreSetAndWritten()
        {
            // Starting over a non-default file first shows that the defaults come from the missing
            // file and not from static values left in memory.
            StartOverAFileOfOtherOptions();
            Engine.Reset();
            File.Delete(PrefsPath);

            Start();

            Assert.AreEqual((0.4f, 0.4f, 0.4f), (PlayerPreferences.soundVolume, PlayerPreferences.musicVolume, PlayerPreferences.ambienceVolume));
            Assert.AreEqual((GameDisplayMode.Borderless, FrameRateMode.SyncEveryVBlank), (PlayerPreferences.displayMode, PlayerPreferences.frameRateMode));
            Assert.AreEqual((1920, 1080), (PlayerPreferences.gameResolutionWidth, PlayerPreferences.gameResolutionHeight));
            Assert.AreEqual((true, 2), (PlayerPreferences.showTutorials, PlayerPreferences.screenshakeIntensity));
            // Only checks that a file now exists; its contents are not compared.
            Assert.IsNotNull(SaveSystem.GetPreferences());
        }

        [Test]
        public void AFilesOptionsAreLoadedWithVolumesIntoTheGroupsAndModesByName()
        {
            StartOverAFileOfOtherOptions();

            // The UI group receives the sound volume, 0.1, since the file holds no separate UI
            // value.
            Assert.AreEqual((0.1f, 0.1f, 0.2f, 0.3f), (_sound.RawVolume, _ui.RawVolume, _music.RawVolume, _ambience.RawVolume));
            Assert.AreEqual((GameDisplayMode.Window, FrameRateMode.Capped), (PlayerPreferences.displayMode, PlayerPreferences.frameRateMode));
            Assert.AreEqual((false, 0), (PlayerPreferences.showTutorials, PlayerPreferences.screenshakeIntensity));
            // Window is expected to map to FullScreenMode.Windowed and the saved 1280x720 to reach
            // Screen.
            Assert.AreEqual((1280, 720, FullScreenMode.Windowed), (Screen.width, Screen.height, Screen.fullScreenMode));
        }

        [Test]
        public void AnIncompleteFileIsReplacedByTheDefaults()
        {
            SaveSystem.SavePreferences(new Dictionary<string, object> { { "firstLaunchHappened", true } });

            Start();

            // 0.4 is the default music volume and firstLaunchHappened reads false though the file
            // said true, so the file was replaced whole rather than filled in.
            Assert.AreEqual((0.4f, false), (PlayerPreferences.musicVolume, PlayerPreferences.firstLaunchHappened));
            Assert.IsTrue(SaveSystem.GetPreferences().ContainsKey("musicVolume"));
        }

        [Test]
        public void OptionsSetAreWrittenToTheFileAndTheSoundVolumeAlsoSetsTheUiGroup()
        {
            Start();

            PlayerPreferences.soundVolume = 0.7f;
            PlayerPreferences.musicVolume = 0.2f;
            PlayerPreferences.displayMode = GameDisplayMode.Window;
            PlayerPreferences.frameRateMode = FrameRateMode.Unlimited;
            Dictionary<string, object> file = SaveSystem.GetPreferences();

            // Setting soundVolume updates the UI group at once, without another Start.
            Assert.AreEqual(0.7f, _ui.RawVolume);
            // Values are parsed from their text form, so the check holds whatever type the file
            // reader returns for a number.
            Assert.AreEqual((0.7f, 0.2f), (float.Parse(file["soundVolume"].ToString()), float.Parse(file["musicVolume"].ToString())));
            Assert.AreEqual(GameDisplayMode.Window, Enum.Parse<GameDisplayMode>(file["displayMode"].ToString()));
            Assert.AreEqual(FrameRateMode.Unlimited, Enum.Parse<FrameRateMode>(file["frameRateMode"].ToString()));
        }

        [Test]
        public void CappedFrameRateTurnsVSyncOffAndCapsAt144()
        {
            Start();

            PlayerPreferences.frameRateMode = FrameRateMode.Capped;
            // Capped turns vSync off with a target of 144; switching back to SyncEveryVBlank
            // expects vSyncCount 1 and a target of 0.
            Assert.AreEqual((0, 144), (QualitySettings.vSyncCount, Application.targetFrameRate));
            PlayerPreferences.frameRateMode = FrameRateMode.SyncEveryVBlank;
            Assert.AreEqual((1, 0), (QualitySettings.vSyncCount, Application.targetFrameRate));
        }
    }
}
