// The level's camera parts, built from code as its scene file would hold them. Every level's camera rig gets the
// offset blender on the follow proxy, the look up/down handler, target injector and noise on the virtual camera, the
// default blend initializer and aspect enforcer on the main camera, and the player's screen shakes. The first level
// adds the parallax layers behind it, and, in the band from x = 6600 to 7200, a camera attractor (its pull ends at
// x = 6880) and a camera offsetter.
using Cinemachine;
using StandIn;
using UnityEngine;

namespace Host
{
    public static class CameraPart
    {
        /// <summary>The attractor pulls the camera to this point while the player is within 60 px of x = 6680 on the floor.</summary>
        public static readonly Vector2 AttractorTarget = new Vector2(6680, 150);

        /// <summary>The offsetter's area: its centre on the floor, half its width.</summary>
        public const float OffsetterX = 7050, OffsetterHalfWidth = 100;

        /// <summary>How far the offsetter shifts the camera up (the blender averages it with the base offset).</summary>
        public const float OffsetterShift = 60;

        public static void BuildRig()
        {
            var proxy = Object.FindObjectOfType<CameraFollowProxy>();
            proxy.gameObject.AddComponent<CameraOffsetterBlender>();

            var vcam = Object.FindObjectOfType<CinemachineVirtualCamera>();
            vcam.gameObject.AddComponent<LookUpDownHandler>();
            vcam.gameObject.AddComponent<CinemachineTargetInjector>();
            // At rest, as ScreenUtility leaves it between shakes.
            var noise = vcam.gameObject.AddComponent<CinemachineBasicMultiChannelPerlin>();
            noise.m_AmplitudeGain = 0f;
            noise.m_FrequencyGain = 60f;

            var camera = Camera.main.gameObject;
            camera.AddComponent<CinemachineDefaultBlendInitializer>();
            camera.AddComponent<CameraAspectEnforcer>();

            var player = LevelManager.Player;
            Engine.SetField(Engine.GetField<ScreenShakeEffect>(player, "_screenShakeOnHitLow"), "settings", Shake(.2f, 2f));
            Engine.SetField(Engine.GetField<ScreenShakeEffect>(player, "_screenShakeOnHitMedium"), "settings", Shake(.35f, 4f));
        }

        public static void Build()
        {
            BuildParallax();
            BuildAttractor();
            BuildOffsetter();
        }

        private static Screenshake Shake(float duration, float intensity) => new Screenshake
        {
            duration = duration,
            intensityMultiplier = intensity,
            frequencyMultiplier = 30f,
            intensityCurve = AnimationCurve.EaseInOut(0, 1, 1, 0),
            frequencyCurve = AnimationCurve.EaseInOut(0, 1, 1, 1),
        };

        /// <summary>Background layers behind the level, each scaled by its depth when it starts.</summary>
        private static void BuildParallax()
        {
            var root = new GameObject("Parallax").transform;
            foreach (int layer in new[] { 10, 40, 80 })
            {
                var go = new GameObject("BackgroundLayer" + layer);
                go.transform.SetParent(root, false);
                go.transform.localPosition = new Vector3(0, 0, layer);
                go.AddComponent<SpriteRenderer>();
                Engine.SetField(go.AddComponent<Parallax>(), "layer", layer);
            }
        }

        private static void BuildAttractor()
        {
            var go = new GameObject("CameraAttractor");
            go.transform.position = AttractorTarget;
            var attractor = go.AddComponent<CameraAttractor>();
            // The zone lies on the floor under the point the camera is pulled to.
            Engine.SetField(attractor, "offsetVertical", -AttractorTarget.y);
            Engine.SetField(attractor, "innerRadius", 60f);
            Engine.SetField(attractor, "outerRadius", 200f);
        }

        private static void BuildOffsetter()
        {
            var go = new GameObject("CameraOffsetter") { layer = LevelScene.Layer("Trigger") };
            go.transform.position = new Vector2(OffsetterX, 0);
            var box = go.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(2 * OffsetterHalfWidth, 200);
            var offsetter = go.AddComponent<CameraOffsetter>();
            Engine.SetField(offsetter, "type", 1); // OffsetterType.Rect
            Engine.SetField(offsetter, "innerRect", new Rect(0, 0, 2 * OffsetterHalfWidth - 40, 200));
            Engine.SetField(offsetter, "outerRect", new Rect(0, 0, 2 * OffsetterHalfWidth, 240));
            Engine.SetField(offsetter, "desiredOffset", new Vector2(0, 2 * OffsetterShift));
        }
    }
}
