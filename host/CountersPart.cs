// The level's counters and rumble, built from code as its scene file would hold them: the FPS counter on the HUD
// with the PlayerPreferences that turn it on and off as the Show FPS option says when the level loads, a training
// dummy at x = 7150 with its DPS counter above it, and the gamepad rumble that a hit on the player plays (the
// player's hit event calling the vibration effect, as the scene's persistent call would). All but the dummy are what
// every level holds (LevelScene.BuildCore).
using Combat;
using StandIn;
using TMPro;
using UnityEngine;

namespace Host
{
    public static class CountersPart
    {
        public const float DummyX = 7150;

        public static void Build()
        {
            TitleScene.BuildFPSCounter(GameObject.Find("HUD").transform);
            TitleScene.BuildPlayerPreferences();

            new GameObject("GamepadVibration").AddComponent<GamepadVibration>();
            var player = LevelManager.Player;
            var rumble = LevelScene.Child<GamepadVibrationEffect>(player.transform, "HitRumble");
            Engine.SetField(rumble, "settings", new GamepadVibrationSettings
            {
                duration = .25f,
                intensityMultiplierLeft = .6f,
                intensityMultiplierRight = .4f,
                intensityCurve = AnimationCurve.EaseInOut(0, 1, 1, 0),
            });
            player.onHitReceived.AddPersistentCall((System.Action<Hit>)rumble.PlayFromHit);
        }

        /// <summary>A target that takes hits and does nothing else, the damage it took a second shown above it.</summary>
        internal static void BuildDummy()
        {
            var go = new GameObject("TrainingDummy") { layer = LevelScene.Layer("Enemy") };
            go.transform.position = new Vector2(DummyX, 0);
            LevelScene.AddCharacterBody(go, new Vector2(20, 40), isPlayer: false);
            go.AddComponent<Health>().SetMaxAndCurrentValue(999);
            var dummy = go.AddComponent<Combatant>();
            var center = new GameObject("Center").transform;
            center.SetParent(go.transform, false);
            center.localPosition = new Vector3(0, 20, 0);
            Engine.SetField(dummy, "center", center);

            var text = LevelScene.Child<TextMeshProUGUI>(go.transform, "Dps");
            text.transform.localPosition = new Vector3(0, 60, 0);
            var counter = go.AddComponent<DpsCounter>();
            Engine.SetField(counter, "textField", text);
            Engine.SetField(counter, "target", dummy);
        }
    }
}
