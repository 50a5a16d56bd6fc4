// The title's options menu, built from code as the scene file would hold it: the audio options, a slider from 0 to 10
// for each of sound, music and ambience (left and right change the selected one), and Back.
using System;
using StandIn;
using TMPro;
using UltEvents;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class OptionsMenus
    {
        /// <summary>The options menu that the main menu's Options button opens.</summary>
        public static UIMenu Build(Transform canvas)
        {
            var menu = TitleScene.Menu<AudioOptionsMenu>("AudioOptionsMenu", canvas);
            TitleScene.Label("Title", menu.transform, new Vector2(0f, 300f), TitleScene.Table, "options_audio");
            var sound = Slider("SoundSlider", menu.transform, new Vector2(0f, 120f), "options_sound", menu.SetSoundVolume);
            Slider("MusicSlider", menu.transform, new Vector2(0f, 60f), "options_music", menu.SetMusicVolume);
            Slider("AmbienceSlider", menu.transform, new Vector2(0f, 0f), "options_ambience", menu.SetAmbienceVolume);
            var back = TitleScene.Button<MenuButton>("BackBTN", menu.transform, new Vector2(0f, -120f), "menu_back");
            back.onClick.AddListener(menu.Close);
            menu.onCancelPressed.AddListener(menu.Close);
            Engine.SetField(menu, "soundSlider", sound);
            Engine.SetField(menu, "musicSlider", menu.transform.Find("MusicSlider").GetComponent<MenuSlider>());
            Engine.SetField(menu, "ambienceSlider", menu.transform.Find("AmbienceSlider").GetComponent<MenuSlider>());
            Engine.SetField(menu, "defaultButton", back);
            return menu;
        }

        private static MenuSlider Slider(string name, Transform parent, Vector2 position, string entry, Action<float> onChanged)
        {
            var rect = TitleScene.Rect(name, parent, position, new Vector2(400f, 48f));
            var slider = rect.gameObject.AddComponent<MenuSlider>();
            slider.minValue = 0f;
            slider.maxValue = 10f;
            slider.wholeNumbers = true;
            slider.visualSelection = parent.GetComponent<UIMenu>();
            TitleScene.Label("Label", rect, Vector2.zero, TitleScene.Table, entry);
            Engine.GetField<UltEvent<float>>(slider, "onVolumeValueChanged").AddPersistentCall(onChanged);
            return slider;
        }
    }
}
