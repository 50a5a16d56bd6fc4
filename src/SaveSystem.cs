/*
 * Stores player save slots, preferences, achievements and input binding overrides as JSON files
 * under Unity's persistent data path. It also supplies converters that write dictionaries with
 * composite keys as JSON objects keyed by "(a, b)" strings. Slot files are written to a temporary
 * file first and then swapped in, keeping the previous file as a backup. Loading falls back to
 * that backup when the main file is missing. The static CurrentProfile holds the active slot:
 * SetCurrentProfile loads or creates it, and the parameterless SavePlayerProfile writes it back,
 * so a profile must be set before that save or it fails on a null profile.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.InputSystem;
using System.IO.Compression;
using System;
using Newtonsoft.Json.Linq;
using System.Globalization;
using Debug = UnityEngine.Debug;
using UnityEngine.Localization.Settings;

public static class SaveSystem
{
    // prefix before save file index number: save_{prefix}{index}
    public static string savePrefix => "r";
    /// <summary>
    /// Null until a slot is selected, and again after DeleteProfile or ResetCurrentProfile; only
    /// this class can assign it.
    /// </summary>
    public static PlayerProfile CurrentProfile { get; private set; }
    
    
    /// <summary>
    /// Does not touch CurrentProfile; returns null when neither the slot file nor its .bak exists,
    /// or when the file fails to parse (after renaming it aside).
    /// </summary>
    public static PlayerProfile GetProfile(int slotId)
    {
        return LoadProfileFrom(GetSlotFilePath(slotId));
    }

    /// <summary>
    /// Overwrites slot 4 with a fresh profile; because the file already exists in that case,
    /// File.Replace keeps the old contents as the .bak.
    /// </summary>
    public static void DBG_InitProfileForLevelStartup()
    {
        CurrentProfile = new PlayerProfile(4);
        SavePlayerProfile();
        Debug.Log("Editor save cleared!");
    }   
    
    /// <summary>
    /// Does nothing if slot 4 is already current; otherwise loads it, or creates and writes a new
    /// one.
    /// </summary>
    public static void DBG_LoadEditorProfileForLevelStartup()
    {
        SetCurrentProfile(4);
        Debug.Log("Editor save loaded!");
    }

    /// <summary>
    /// The JSON goes to path.tmp and is flushed to disk before touching the real file, so an
    /// interrupted write leaves the existing slot file as it was.
    /// </summary>
    private static void SavePlayerProfile(PlayerProfile p)
    {
        string path = GetSlotFilePath(p.ID);
        string tempPath = path + ".tmp";
        string bakPath = path + ".bak";

        var settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Objects,
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        var jsonString = JsonConvert.SerializeObject(p, Formatting.Indented, settings);
        // FileMode.Create truncates any .tmp left behind by an earlier interrupted save.
        using (var fs = new FileStream(tempPath, FileMode.Create, FileAccess.Write, FileShare.None))
        using (var sw = new StreamWriter(fs))
        {
            sw.Write(jsonString);
            sw.Flush();               // write to OS buffer
            fs.Flush(true);           // force flush to disk
        }

        // File.Replace needs an existing destination, so the first save of a slot uses Move
        // instead; Replace moves the old file to .bak, overwriting any earlier backup.
        if (File.Exists(path))
        {
            File.Replace(tempPath, path, bakPath);
        }
        else
        {
            File.Move(tempPath, path);
        }
    }
    
    public static void SavePlayerProfile() // do not save object from memory to storage on basically every fn call, please.
    {
        SavePlayerProfile(CurrentProfile);
    }

    /// <summary>
    /// Removes both the challenge slot created by migration (slotId + 10) and the story slot, each
    /// with its .bak and .tmp. It then clears CurrentProfile even if another slot was active.
    /// Example: slotId 1 removes save_r11.sav and save_r1.sav.
    /// </summary>
    public static void DeleteProfile(int slotId)
    {
        DeleteProfile(GetSlotFilePath(slotId + 10));
        DeleteProfile(GetSlotFilePath(slotId));
        ResetCurrentProfile();
    }

    /// <summary>
    /// Each file is deleted only if present, so missing files are skipped; .invalid files are left
    /// in place.
    /// </summary>
    private static void DeleteProfile(string path)
    {
        if (File.Exists(path))
        {
            File.Delete(path);
        }

        var backupPath = path + ".bak";
        if (File.Exists(backupPath))
        {
            File.Delete(backupPath);
        }

        var tempPath = path + ".tmp";
        if (File.Exists(tempPath))
        {
            File.Delete(tempPath);
        }
    }

    /// <summary>
    /// The .bak is used only when the main file is absent, not when it fails to parse; from then on
    /// path names the backup, so a corrupt backup is renamed to .bak.invalid.
    /// </summary>
    private static PlayerProfile LoadProfileFrom(string path)
    {
        if (!File.Exists(path))
        {
            path += ".bak";
            if (!File.Exists(path))
            {
                return null;
            }
        }

        // Read errors here are outside the try and reach the caller.
        var data = File.ReadAllText(path);
        
        try {
            return JsonConvert.DeserializeObject<PlayerProfile>(data, new JsonSerializerSettings {
                ObjectCreationHandling = ObjectCreationHandling.Replace // Force fresh object
            });                    
        }
        catch (Exception exc) {
            Debug.LogError($"Invalid save file '{path}'. Renaming. Exception: {exc}");
            
            // Rename file to protect against overwrites
            // Must rename before invoking saving
            try {
                // File.Move fails if its destination exists, so an older .invalid copy is deleted
                // first.
                string invalidPath = path + ".invalid";
                if (File.Exists(invalidPath)) {
                    File.Delete(invalidPath);
                }
                File.Move(path, invalidPath);
            }
            catch (Exception e) {
                Debug.LogError($"Failed to rename invalid save file: {e}");
            }
            
            // A null result makes SetCurrentProfile create and save a fresh profile; since the bad
            // file was moved away, that save goes through File.Move.
            return null;
        }
    }

    /// <summary>
    /// Selecting the slot that is already current keeps its in-memory state and does not reload
    /// from disk. A slot with no readable file gets a new profile that is written at once.
    /// </summary>
    public static void SetCurrentProfile(int slotId)
    {
        if (CurrentProfile != null && CurrentProfile.ID == slotId)
            return;
        
        CurrentProfile = GetProfile(slotId);
        if (CurrentProfile == null)
        {
            CurrentProfile = new PlayerProfile(slotId);
            SavePlayerProfile();
        }
    }

    public static void ResetCurrentProfile()
    {
        CurrentProfile = null;
    }

    /// <summary>
    /// For slots 0 to 2, a profile with a non-empty storyDemoCheckpointScene is split in two. A
    /// challenge copy goes to slot i + 10 with its checkpoint data cleared. A new story profile in
    /// slot i takes the old checkpoint scene as sceneOfLatestCheckpoint, plus the listed fields.
    /// Example: slot 2 yields save_r12.sav and save_r2.sav.
    /// </summary>
    public static void CheckMigrateSavesToSplitChallengeMode()
    {
        for (int i = 0; i < 3; i++)
        {
            var oldSave = GetProfile(i);
            if (oldSave != null && oldSave.storyDemoCheckpointScene != null && oldSave.storyDemoCheckpointScene.Length > 0)
            {
                var challengeSave = new PlayerProfile(oldSave, i + 10);
                challengeSave.storyDemoCheckpointScene = null;
                challengeSave.miniCheckpointActive = false;
                challengeSave.miniCheckpointSpawnX = 0;
                challengeSave.miniCheckpointSpawnY = 0;
                SavePlayerProfile(challengeSave);
                
                var story = new PlayerProfile(i);
                story.sceneOfLatestCheckpoint = oldSave.storyDemoCheckpointScene;
                // With this field null, a later run finds nothing to migrate in this slot and
                // skips it.
                story.storyDemoCheckpointScene = null;
                story.miniCheckpointActive = oldSave.miniCheckpointActive;
                story.miniCheckpointSpawnX = oldSave.miniCheckpointSpawnX;
                story.miniCheckpointSpawnY = oldSave.miniCheckpointSpawnY;
                story.healedAtLeastOnce = oldSave.healedAtLeastOnce;
                story.worldFlags = new(oldSave.worldFlags);
                story.worldObjectsInteracted = new(oldSave.worldObjectsInteracted);
                story.currency = oldSave.currency;
                SavePlayerProfile(story);
            }

        }
    }

    private static string PreferencesFilePath => Application.persistentDataPath + "/prefs.prs";
    private static string AchievementsFilePath => Application.persistentDataPath + "/achievs.prs";
    
    private static string BindsFilePath => Application.persistentDataPath + "/binds.prs";

    /// <summary>
    /// Returns null when the file is absent; parse errors are not caught. Values come back as
    /// Newtonsoft's defaults for object, such as long for integers and JObject or JArray for nested
    /// data.
    /// </summary>
    private static Dictionary<string, object> LoadKeyValueDataFrom(string path)
    {
        if (!File.Exists(path))
        {
            return null;
        }
        
        var data = File.ReadAllText(path);

        var settings = new JsonSerializerSettings
        {
            ObjectCreationHandling = ObjectCreationHandling.Replace // Force fresh object
        };
        
        return JsonConvert.DeserializeObject<Dictionary<string, object>>(data, settings);
    }
    
    
    public static void SaveBinds(InputActionAsset inputAsset)
    {
        var path = BindsFilePath;

        // Serialize only the user overrides
        var bindingOverrides = inputAsset.SaveBindingOverridesAsJson();
        // Written in place, without the temp file and backup used for slots.
        File.WriteAllText(path, bindingOverrides);
    }

    public static void SavePreferences(Dictionary<string, object> prefs)
    {
        var path = PreferencesFilePath;
        var settings = new JsonSerializerSettings
        {
            ObjectCreationHandling = ObjectCreationHandling.Replace // Force fresh object
        };
        var data = JsonConvert.SerializeObject(prefs, Formatting.Indented, settings);
        File.WriteAllText(path, data);
    }

    public static void SaveAchievements(AchievementProfile profile)
    {
        var path = AchievementsFilePath;
        var settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Objects,
            ObjectCreationHandling = ObjectCreationHandling.Replace // Force fresh object
        };
        var data = JsonConvert.SerializeObject(profile, Formatting.Indented, settings);
        File.WriteAllText(path, data);
    }
    
    /// <summary>
    /// Returns an empty string rather than null when no overrides were saved.
    /// </summary>
    public static string GetBinds()
    {
        var path = BindsFilePath;
        if (!File.Exists(path))
        {
            return String.Empty;
        }
        return File.ReadAllText(path);
    }
    
    /// <summary>
    /// Parse failures are logged and null is returned; unlike slot files, the bad file is not
    /// renamed, so the next SaveAchievements overwrites it.
    /// </summary>
    public static AchievementProfile GetAchievements()
    {
        if (!File.Exists(AchievementsFilePath))
        {
            return null;
        }

        var data = File.ReadAllText(AchievementsFilePath);

        try
        {
            return JsonConvert.DeserializeObject<AchievementProfile>(data, new JsonSerializerSettings {
                ObjectCreationHandling = ObjectCreationHandling.Replace // Force fresh object
            });
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            Debug.LogError("Invalid achievement file.");
            return null;
        }
        
    }

    public static Dictionary<string, object> GetPreferences()
    {
        return LoadKeyValueDataFrom(PreferencesFilePath);
    }

    /// <summary>
    /// Example: slot 3 gives persistentDataPath + "/save_r3.sav".
    /// </summary>
    private static string GetSlotFilePath(int slotIndex)
    {
        return Application.persistentDataPath + "/save_" + savePrefix + slotIndex + ".sav";
    }
}

/// <summary>
/// Writes Vector2 keys as "(x, y)" using the invariant culture, so decimals use '.' and cannot
/// collide with the comma separator. Example: key (1.5, -2) with value 7 becomes "(1.5, -2)": 7.
/// </summary>
public class Vector2IntDictionaryConverter : JsonConverter<Dictionary<Vector2, int>> {
    public override void WriteJson(JsonWriter writer, Dictionary<Vector2, int> value, JsonSerializer serializer) {
        writer.WriteStartObject();
        foreach (var kvp in value) {
            string key = string.Format(CultureInfo.InvariantCulture, "({0}, {1})", kvp.Key.x, kvp.Key.y);
            writer.WritePropertyName(key);
            writer.WriteValue(kvp.Value);
        }
        writer.WriteEndObject();
    }

    public override Dictionary<Vector2, int> ReadJson(JsonReader reader, Type objectType, Dictionary<Vector2, int> existingValue, bool hasExistingValue, JsonSerializer serializer) {
        var result = new Dictionary<Vector2, int>();
        var obj = JObject.Load(reader);

        // An object carrying a $values entry returns an empty dictionary, ignoring its other
        // properties.
        if (obj["$values"] != null)
            return new Dictionary<Vector2, int>();
        
        foreach (var prop in obj.Properties()) {
            // Expected format: "(x, y)"
            string[] parts = prop.Name.Trim('(', ')').Split(',');
            float x = float.Parse(parts[0].Trim(), CultureInfo.InvariantCulture);
            float y = float.Parse(parts[1].Trim(), CultureInfo.InvariantCulture);
            Vector2 key = new Vector2(x, y);

            // Assignment by indexer means a repeated key keeps its last value.
            result[key] = prop.Value.ToObject<int>();
        }
        return result;
    }

    public override bool CanRead => true;

    public override bool CanWrite => true;
}

/// <summary>
/// Same "(a, b)" key format for integer pairs, formatted and parsed with the current culture and
/// without the $values check. Example: key (3, -1) round-trips through "(3, -1)" to Tuple(3, -1).
/// </summary>
public class SpecialDictionaryConverter : JsonConverter<Dictionary<Tuple<int, int>, int>> {
    public override void WriteJson(JsonWriter writer, Dictionary<Tuple<int, int>, int> value, JsonSerializer serializer) {
        writer.WriteStartObject();
        foreach (var kvp in value) {
            string key = string.Format("({0}, {1})", kvp.Key.Item1, kvp.Key.Item2);
            writer.WritePropertyName(key);
            writer.WriteValue(kvp.Value);
        }
        writer.WriteEndObject();
    }

    public override Dictionary<Tuple<int, int>, int> ReadJson(JsonReader reader, Type objectType, Dictionary<Tuple<int, int>, int> existingValue, bool hasExistingValue, JsonSerializer serializer) {
        // We'll read the JSON object into a JObject
        var jObject = JObject.Load(reader);
        var result = new Dictionary<Tuple<int, int>, int>();

        foreach (var prop in jObject.Properties()) {
            // Expected format: "(x, y)"
            // Remove the parentheses and split by comma.
            string[] parts = prop.Name.Trim('(', ')').Split(',');
            int x = int.Parse(parts[0].Trim());
            int y = int.Parse(parts[1].Trim());
            Tuple<int, int> key = Tuple.Create(x, y);

            result[key] = prop.Value.ToObject<int>();
        }
        return result;
    }

    public override bool CanRead => true;

    public override bool CanWrite => true;
}

/// <summary>
/// Keys pair a string with an int. Example: ("cave", 2) is written as "(cave, 2)" and read back as
/// Tuple("cave", 2).
/// </summary>
public class SpecialDictionaryConverterStrInt : JsonConverter<Dictionary<Tuple<string, int>, int>> {
    public override void WriteJson(JsonWriter writer, Dictionary<Tuple<string, int>, int> value, JsonSerializer serializer) {
        writer.WriteStartObject();
        foreach (var kvp in value) {
            string key = string.Format("({0}, {1})", kvp.Key.Item1, kvp.Key.Item2);
            writer.WritePropertyName(key);
            writer.WriteValue(kvp.Value);
        }
        writer.WriteEndObject();
    }

    public override Dictionary<Tuple<string, int>, int> ReadJson(JsonReader reader, Type objectType, Dictionary<Tuple<string, int>, int> existingValue, bool hasExistingValue, JsonSerializer serializer) {
        // We'll read the JSON object into a JObject
        var jObject = JObject.Load(reader);
        var result = new Dictionary<Tuple<string, int>, int>();

        foreach (var prop in jObject.Properties()) {
            // Expected format: "(string x, int y)"
            // Remove the parentheses and split by comma.
            string[] parts = prop.Name.Trim('(', ')').Split(',');
            string x = parts[0].Trim();
            int y = int.Parse(parts[1].Trim());
            Tuple<string, int> key = Tuple.Create(x, y);

            result[key] = prop.Value.ToObject<int>();
        }
        return result;
    }

    public override bool CanRead => true;

    public override bool CanWrite => true;
}
