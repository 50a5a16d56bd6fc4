/*
 * Holds player settings in static fields, backed by a singleton that owns the audio group and font
 * assets. Most setters store a value and call SaveToDisk, which writes every setting as a
 * dictionary through SaveSystem; some also apply the change. Awake loads saved prefs and, if
 * loading fails, resets graphics and audio, writes defaults and reloads. A language change sets
 * the locale one frame later in a coroutine, and a locale-change handler swaps the fallback fonts.
 * Volumes live in the AudioGroup assets, so the instance must exist before they are read or saved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Audio;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization;

public enum ControlsIngameDisplayMode { ShowOnlySkills, ShowAll }
public enum FrameRateMode { SyncEveryVBlank, Capped, Unlimited }
public enum GameDisplayMode { Window, Fullscreen, Borderless }

public class PlayerPreferences : Singleton<PlayerPreferences>
{
    [SerializeField] AudioGroup soundAsset;
    [SerializeField] AudioGroup musicAsset;
    [SerializeField] AudioGroup ambienceAsset;
    [SerializeField] AudioGroup uiAsset;
    [SerializeField] TMP_FontAsset baseFont;
    [SerializeField] TMP_FontAsset jaFallback;
    [SerializeField] TMP_FontAsset cnFallback;
    
    /// <summary>
    /// These initial values match what CreatePrefsFileAndLoadIt restores for the gameplay settings.
    /// </summary>
    static ControlsIngameDisplayMode _controlsIngameDisplayMode = ControlsIngameDisplayMode.ShowOnlySkills;
    static bool _showFPS;
    static bool _playTypingSounds = true;
    
    static FrameRateMode _frameRateMode = FrameRateMode.SyncEveryVBlank;
    static string _languageCode = string.Empty;
    static int _gameResolutionWidth;
    static int _gameResolutionHeight;
    static int _screenshakeIntensity = 2;
    static int _brightness;
    static GameDisplayMode _displayMode = GameDisplayMode.Borderless;

    static bool _showTutorials = true;
    static bool _skipDialogues;
    static bool _firstLaunchHappened;
    static WeaponSwapMode _weaponSwapMode = WeaponSwapMode.Press;

    /// <summary>
    /// Deletes profiles 0 through 4, writes the input binds and resets gameplay prefs, then loads
    /// the main menu. Volumes, resolution, display mode, frame rate and showFPS keep their current
    /// values.
    /// </summary>
    public static void DBG_ResetGameStateExceptGfxAndAudio()
    {
        SaveSystem.DeleteProfile(0);
        SaveSystem.DeleteProfile(1);
        SaveSystem.DeleteProfile(2);
        SaveSystem.DeleteProfile(3);
        SaveSystem.DeleteProfile(4);
        InputBindManager.SaveBindsToDisk();
        
        Singleton<PlayerPreferences>.Instance.CreatePrefsFileAndLoadIt();
        LevelManager.LoadMainMenu();
    }

    /// <summary>
    /// The setter applies the resolution and display mode before saving.
    /// </summary>
    public static GameDisplayMode displayMode
    {
        get => _displayMode;
        set
        {
            _displayMode = value;
            UpdateResolution();
            SaveToDisk();
        }
    }

    /// <summary>
    /// Maps the setting to Unity's FullScreenMode, and throws for any other enum value. It calls
    /// SetResolution only when width, height or mode differ from the current screen, but raises
    /// DisplaySettingsChangedEvent either way.
    /// </summary>
    static void UpdateResolution()
    {
        FullScreenMode fullScreenMode = _displayMode switch
        {
            GameDisplayMode.Window => FullScreenMode.Windowed,
            GameDisplayMode.Fullscreen => FullScreenMode.ExclusiveFullScreen,
            GameDisplayMode.Borderless => FullScreenMode.FullScreenWindow,
            _ => throw new ArgumentOutOfRangeException()
        };

        if (!(_gameResolutionWidth == Screen.width && _gameResolutionHeight == Screen.height && 
            Screen.fullScreenMode == fullScreenMode))
        {
            Screen.SetResolution(_gameResolutionWidth, _gameResolutionHeight, fullScreenMode);
        }

        EventCenter.Invoke<DisplaySettingsChangedEvent>();
    }

    /// <summary>
    /// Capped turns vsync off and targets 144 fps. The other two modes set a target of 0, with
    /// vsync on or off.
    /// </summary>
    static void ApplyFrameRateMode()
    {
        switch(_frameRateMode)
        {
            case FrameRateMode.SyncEveryVBlank:
                QualitySettings.vSyncCount = 1;
                Application.targetFrameRate = 0;
                break;
            case FrameRateMode.Capped:
                QualitySettings.vSyncCount = 0;
                Application.targetFrameRate = 144;
                break;
            case FrameRateMode.Unlimited:
                QualitySettings.vSyncCount = 0;
                Application.targetFrameRate = 0;
                break;
        }
    }

    public static bool firstLaunchHappened
    {
        get => _firstLaunchHappened;
        set
        {
            _firstLaunchHappened = value;
            SaveToDisk();
        }
    }

    public static WeaponSwapMode weaponSwapMode
    {
        get => _weaponSwapMode;
        set
        {
            _weaponSwapMode = value;
            SaveToDisk();
        }
    }

    /// <summary>
    /// The width setter neither saves nor applies; set the width first and then the height, whose
    /// setter does both.
    /// </summary>
    public static int gameResolutionWidth
    {
        get => _gameResolutionWidth;
        set => _gameResolutionWidth = value;
    }

    public static bool showTutorials
    {
        get => _showTutorials;
        set
        {
            _showTutorials = value;
            SaveToDisk();
        }
    }

    public static bool skipDialogues
    {
        get => _skipDialogues;
        set
        {
            _skipDialogues = value;
            SaveToDisk();
        }
    }

    public static bool playTypingSounds
    {
        get => _playTypingSounds;
        set
        {
            _playTypingSounds = value;
            SaveToDisk();
        }
    }

    /// <summary>
    /// If the screen size no longer matches the stored size, adopts the screen's size and saves.
    /// </summary>
    public static void OnBeginLoadNewScene()
    {
        if(_gameResolutionHeight != Screen.height || _gameResolutionWidth != Screen.width)
        {
            _gameResolutionHeight = Screen.height;
            _gameResolutionWidth = Screen.width;
            SaveToDisk();
        }
    }

    public static int gameResolutionHeight
    {
        get => _gameResolutionHeight;
        set
        {
            _gameResolutionHeight = value;
            SaveToDisk();
            UpdateResolution();
        }
    }

    /// <summary>
    /// Sets the sound and UI groups to the same value; the getter reads the sound group only.
    /// </summary>
    public static float soundVolume
    {
        get => Singleton<PlayerPreferences>.Instance.soundAsset.RawVolume;
        set
        {
            Singleton<PlayerPreferences>.Instance.soundAsset.RawVolume = value;
            Singleton<PlayerPreferences>.Instance.uiAsset.RawVolume = value;
            SaveToDisk();
        }
    }
    
    public static float musicVolume
    {
        get => Singleton<PlayerPreferences>.Instance.musicAsset.RawVolume;
        set
        {
            Singleton<PlayerPreferences>.Instance.musicAsset.RawVolume = value;
            SaveToDisk();
        }
    }

    public static float ambienceVolume
    {
        get => Singleton<PlayerPreferences>.Instance.ambienceAsset.RawVolume;
        set
        {
            Singleton<PlayerPreferences>.Instance.ambienceAsset.RawVolume = value;
            SaveToDisk();
        }
    }

    public static ControlsIngameDisplayMode controlsIngameDisplayMode
    {
        get => _controlsIngameDisplayMode;
        set
        {
            _controlsIngameDisplayMode = value;
            EventCenter.Invoke(new IngameControlsDisplayModeChangedEvent());
            SaveToDisk();
        }
    }

    public static bool showFPS
    {
        get => _showFPS;
        set
        {
            _showFPS = value;
            FPSCounter.Enabled = value;
            SaveToDisk();
        }
    }

    public static int screenshakeIntensity
    {
        get => _screenshakeIntensity;
        set
        {
            _screenshakeIntensity = value;
            SaveToDisk();
        }
    }

    public static int brightness
    {
        get => _brightness;
        set
        {
            _brightness = value;
            EventCenter.Invoke<BrightnessModifiedEvent>();
            SaveToDisk();
        }
    }

    /// <summary>
    /// Setting the current value returns early without applying or saving.
    /// </summary>
    public static FrameRateMode frameRateMode
    {
        get => _frameRateMode;
        set
        {
            if(_frameRateMode == value) return;
            _frameRateMode = value;
            ApplyFrameRateMode();
            
            SaveToDisk();
        }
    }

    /// <summary>
    /// The code is stored at once, but saving happens in SetLocale after the locale is set.
    /// </summary>
    public static string languageCode
    {
        get => _languageCode;
        set
        {
            _languageCode = value;
            Singleton<PlayerPreferences>.Instance.StartCoroutine(Singleton<PlayerPreferences>.Instance.SetLocale(value));
        }
    }
    
    /// <summary>
    /// Waits one frame, selects the locale matching the code, then saves.
    /// </summary>
    IEnumerator SetLocale(string localeID)
    {
        yield return null;
        LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.GetLocale(new LocaleIdentifier(localeID));
        
        SaveToDisk();
    }
    
    
    /// <summary>
    /// On a failed load, the graphics and audio defaults are set first, then
    /// CreatePrefsFileAndLoadIt writes and reloads the file.
    /// </summary>
    void Awake()
    {
        if (!LoadFromDisk())
        {
            Debug.Log($"Prefs can't be loaded, creating new file.");
            ResetGraphicsAndAudio();
            CreatePrefsFileAndLoadIt();
        }
    }

    /// <summary>
    /// Subscribed in OnEnable and removed in OnDisable, so it only fires while this component is
    /// enabled.
    /// </summary>
    void OnLocaleChange(Locale x)
    {
        Singleton<PlayerPreferences>.Instance.m_ForceUpdateFonts(x.Identifier.Code);
    }

    public static void ForceUpdateFonts(string localeCode)
    {
        Singleton<PlayerPreferences>.Instance.m_ForceUpdateFonts(localeCode);
    }
    
    /// <summary>
    /// Edits the shared base font's fallback table. "ja" keeps only the Japanese fallback, and any
    /// other code, including an empty one, keeps only the Chinese fallback; the Contains checks
    /// stop duplicate entries.
    /// </summary>
    void m_ForceUpdateFonts(string localeCode)
    {
        if(localeCode == "ja")
        {
            baseFont.fallbackFontAssetTable.Remove(cnFallback);
            if(!baseFont.fallbackFontAssetTable.Contains(jaFallback))
                baseFont.fallbackFontAssetTable.Add(jaFallback);
        }
        else
        {
            baseFont.fallbackFontAssetTable.Remove(jaFallback);
            if(!baseFont.fallbackFontAssetTable.Contains(cnFallback))
                baseFont.fallbackFontAssetTable.Add(cnFallback);
        }
    }

    void OnDisable()
    {
        LocalizationSettings.SelectedLocaleChanged -= OnLocaleChange;
    }

    void OnEnable()
    {
        LocalizationSettings.SelectedLocaleChanged += OnLocaleChange;
    }

    /// <summary>
    /// Sets three volumes to 0.4 and uses the first valid resolution, which needs
    /// FetchValidResolutions to run first and a non-empty list. The UI volume follows the sound
    /// volume when CreatePrefsFileAndLoadIt reloads.
    /// </summary>
    void ResetGraphicsAndAudio()
    {
        soundAsset.RawVolume = .4f;
        musicAsset.RawVolume = .4f;
        ambienceAsset.RawVolume = .4f;
        ResolutionManager.FetchValidResolutions();
        _gameResolutionWidth = ResolutionManager.validResolutions[0].Item1;
        _gameResolutionHeight = ResolutionManager.validResolutions[0].Item2;
        _displayMode = GameDisplayMode.Borderless;
        _frameRateMode = FrameRateMode.SyncEveryVBlank;
        _showFPS = false;
    }

    /// <summary>
    /// Resets only gameplay settings, then saves and reloads. Reloading runs the apply steps in
    /// LoadFromDisk, such as frame rate, FPS counter, resolution and the controls event.
    /// </summary>
    void CreatePrefsFileAndLoadIt()
    {
        _playTypingSounds = true;
        _controlsIngameDisplayMode = ControlsIngameDisplayMode.ShowOnlySkills;
        _languageCode = string.Empty;
        _showTutorials = true;
        _skipDialogues = false;
        _firstLaunchHappened = false;
        _weaponSwapMode = WeaponSwapMode.Press;
        _screenshakeIntensity = 2;
        _brightness = 0;
        SaveToDisk();
        LoadFromDisk();
    }
    
    /// <summary>
    /// Static, but reads the volumes from the singleton's audio groups. Enum values are read back
    /// by LoadFromDisk by parsing their string form.
    /// </summary>
    public static void SaveToDisk()
    {
        Dictionary<string, object> prefsJsonFile = new Dictionary<string, object>
        {
            //AUDIO
            { "soundVolume", Singleton<PlayerPreferences>.Instance.soundAsset.RawVolume },
            { "musicVolume", Singleton<PlayerPreferences>.Instance.musicAsset.RawVolume },
            { "ambienceVolume", Singleton<PlayerPreferences>.Instance.ambienceAsset.RawVolume },

            { "controlsIngameDisplayMode", controlsIngameDisplayMode },
            { "showFPS", showFPS },
            { "frameRateMode", frameRateMode },
            
            { "languageCode", _languageCode },
            { "gameResolutionWidth", _gameResolutionWidth },
            { "gameResolutionHeight", _gameResolutionHeight },
            { "displayMode", displayMode },
            { "showTutorials", showTutorials },
            { "skipDialogues", skipDialogues },
            { "firstLaunchHappened", firstLaunchHappened },
            { "weaponSwapMode", weaponSwapMode },
            { "screenshakeIntensity", screenshakeIntensity },
            { "brightness", brightness },
            { "playTypingSounds", playTypingSounds },
        };

        SaveSystem.SavePreferences(prefsJsonFile);
    }

    /// <summary>
    /// Returns false for a null or empty dictionary, or when a volume key is missing, since only
    /// KeyNotFoundException is caught. Other entries are optional, and a missing one keeps its
    /// current value.
    /// </summary>
    bool LoadFromDisk()
    {
        try
        {
            Dictionary<string, object> prefs = SaveSystem.GetPreferences();
            if (prefs == null) return false;
            if (prefs.Count <= 0) return false; //Old pref file is out of date
            
            ParseBool("firstLaunchHappened", ref _firstLaunchHappened);
            
            //Audio
            soundAsset.RawVolume = float.Parse(prefs["soundVolume"].ToString());
            // The UI group takes the stored sound volume, as the soundVolume setter does.
            uiAsset.RawVolume = float.Parse(prefs["soundVolume"].ToString());
            musicAsset.RawVolume = float.Parse(prefs["musicVolume"].ToString());
            ambienceAsset.RawVolume = float.Parse(prefs["ambienceVolume"].ToString());

            ParseControlsDisplayMode("controlsIngameDisplayMode", ref _controlsIngameDisplayMode);
            // Raised after parsing so listeners refresh even if the mode is unchanged.
            EventCenter.Invoke(new IngameControlsDisplayModeChangedEvent());

            ParseWeaponSwapMode("weaponSwapMode", ref _weaponSwapMode);
            ParseDisplayMode("displayMode", ref _displayMode);
            ParseFrameRateMode("frameRateMode", ref _frameRateMode);
            ApplyFrameRateMode();

            ParseInt("screenshakeIntensity", ref _screenshakeIntensity);
            ParseInt("brightness", ref _brightness);

            ParseString("languageCode", ref _languageCode);
            ParseInt("gameResolutionWidth", ref _gameResolutionWidth);
            ParseInt("gameResolutionHeight", ref _gameResolutionHeight);
            ParseBool("showFPS", ref _showFPS);
            FPSCounter.Enabled = _showFPS;

            ParseBool("showTutorials", ref _showTutorials);
            ParseBool("skipDialogues", ref _skipDialogues);
            
            ParseBool("playTypingSounds", ref _playTypingSounds);
            
            // Runs last, after width, height and display mode are all parsed.
            UpdateResolution();

            // These local parsers capture prefs and leave the variable unchanged when the key is
            // absent.
            void ParseBool(string entry, ref bool variable)
            {
                if (prefs.TryGetValue(entry, out object val))
                {
                    variable = bool.Parse(val.ToString());
                }
            }

            void ParseInt(string entry, ref int variable)
            {
                if (prefs.TryGetValue(entry, out object val))
                {
                    variable = int.Parse(val.ToString());
                }
            }

            void ParseString(string entry, ref string variable)
            {
                if (prefs.TryGetValue(entry, out object val))
                {
                    variable = val.ToString();
                }
            }

            void ParseDisplayMode(string entry, ref GameDisplayMode variable)
            {
                if (prefs.TryGetValue(entry, out object val))
                {
                    variable = Enum.Parse<GameDisplayMode>(val.ToString());
                }
            }

            void ParseFrameRateMode(string entry, ref FrameRateMode variable)
            {
                if (prefs.TryGetValue(entry, out object val))
                {
                    variable = Enum.Parse<FrameRateMode>(val.ToString());
                }
            }

            void ParseControlsDisplayMode(string entry, ref ControlsIngameDisplayMode variable)
            {
                if (prefs.TryGetValue(entry, out object val))
                {
                    // An unrecognized value falls back to ShowOnlySkills, while the other enum
                    // parsers use Enum.Parse.
                    if (Enum.TryParse<ControlsIngameDisplayMode>(val.ToString(), out variable)) return;
                    variable = ControlsIngameDisplayMode.ShowOnlySkills;
                }
            }

            void ParseWeaponSwapMode(string entry, ref WeaponSwapMode variable)
            {
                if (prefs.TryGetValue(entry, out object val))
                {
                    variable = Enum.Parse<WeaponSwapMode>(val.ToString());
                }
            }
        }
        catch (System.Collections.Generic.KeyNotFoundException e)
        {
            Debug.LogError($"Can't load save. Exception: {e}");
            return false;
        }

        return true;
    }
}
