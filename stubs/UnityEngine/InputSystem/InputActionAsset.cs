// Stand-in for UnityEngine.InputSystem.InputActionAsset (Input System package): the action maps of a
// controls asset, built from code or read from the Input System's .inputactions JSON, with binding
// overrides saved to and loaded from JSON.
using System;
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// Holds action maps built in code or read by FromJson from the maps, actions and bindings of
    /// an .inputactions file. Interactions and processors are not read, and a binding without an id
    /// gets one hashed from its map name and position, so it is the same on every load. Lookup by
    /// name ignores case and also accepts an id with or without braces; FindAction takes
    /// "Map/Action" or searches the maps in order. Overrides are saved as JSON entries for
    /// overridden bindings only, with empty interactions and processors. They load back by matching
    /// the binding id alone, after clearing existing overrides unless told not to.
    /// </summary>
    public class InputActionAsset : ScriptableObject
    {
        private readonly List<InputActionMap> _maps = new List<InputActionMap>();

        public IReadOnlyList<InputActionMap> actionMaps => _maps;

        public InputActionMap AddActionMap(string name)
        {
            var map = new InputActionMap(name) { asset = this };
            _maps.Add(map);
            return map;
        }

        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            foreach (InputActionMap map in _maps)
            {
                if (string.Equals(map.name, nameOrId, StringComparison.OrdinalIgnoreCase)
                    || map.id.ToString() == nameOrId.Trim('{', '}'))
                {
                    return map;
                }
            }
            if (throwIfNotFound)
            {
                throw new ArgumentException($"No action map '{nameOrId}' in asset '{name}'");
            }
            return null;
        }

        /// <summary>"Map/Action", an action's name (first map that has it) or its id.</summary>
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            int slash = actionNameOrId.IndexOf('/');
            if (slash >= 0)
            {
                InputAction inMap = FindActionMap(actionNameOrId.Substring(0, slash))?.FindAction(actionNameOrId.Substring(slash + 1));
                if (inMap != null)
                {
                    return inMap;
                }
            }
            else
            {
                foreach (InputActionMap map in _maps)
                {
                    InputAction action = map.FindAction(actionNameOrId);
                    if (action != null)
                    {
                        return action;
                    }
                }
            }
            if (throwIfNotFound)
            {
                throw new ArgumentException($"No action '{actionNameOrId}' in asset '{name}'");
            }
            return null;
        }

        public void Enable()
        {
            foreach (InputActionMap map in _maps)
            {
                map.Enable();
            }
        }

        public void Disable()
        {
            foreach (InputActionMap map in _maps)
            {
                map.Disable();
            }
        }

        public void RemoveAllBindingOverrides()
        {
            foreach (InputAction action in AllActions())
            {
                action.RemoveAllBindingOverrides();
            }
        }

        /// <summary>{"bindings":[{"action":"Map/Action","id":"...","path":"&lt;Keyboard&gt;/k"}, ...]}: only overridden bindings.</summary>
        public string SaveBindingOverridesAsJson()
        {
            var entries = new List<Dictionary<string, string>>();
            foreach (InputAction action in AllActions())
            {
                foreach (InputBinding binding in action.Bindings)
                {
                    if (binding.hasOverrides)
                    {
                        entries.Add(new Dictionary<string, string>
                        {
                            ["action"] = action.ToString(),
                            ["id"] = binding.id.ToString(),
                            ["path"] = binding.overridePath,
                            ["interactions"] = string.Empty,
                            ["processors"] = string.Empty,
                        });
                    }
                }
            }
            var options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            return JsonSerializer.Serialize(new Dictionary<string, object> { ["bindings"] = entries }, options);
        }

        /// <summary>Applies overrides saved by SaveBindingOverridesAsJson, matched by binding id; empty text loads nothing.</summary>
        public void LoadBindingOverridesFromJson(string json, bool removeExisting = true)
        {
            if (removeExisting)
            {
                RemoveAllBindingOverrides();
            }
            if (string.IsNullOrWhiteSpace(json))
            {
                return;
            }
            using JsonDocument document = JsonDocument.Parse(json);
            if (!document.RootElement.TryGetProperty("bindings", out JsonElement entries))
            {
                return;
            }
            foreach (JsonElement entry in entries.EnumerateArray())
            {
                if (!Guid.TryParse(Text(entry, "id"), out Guid id))
                {
                    continue;
                }
                foreach (InputAction action in AllActions())
                {
                    int index = action.Bindings.FindIndex(b => b.id == id);
                    if (index >= 0)
                    {
                        action.ApplyBindingOverride(index, Text(entry, "path") ?? string.Empty);
                    }
                }
            }
        }

        /// <summary>Reads an asset from the JSON of an .inputactions file: "maps", each with "actions" and "bindings".</summary>
        public static InputActionAsset FromJson(string json)
        {
            var asset = CreateInstance<InputActionAsset>();
            using JsonDocument document = JsonDocument.Parse(json);
            JsonElement root = document.RootElement;
            asset.name = Text(root, "name") ?? string.Empty;
            if (!root.TryGetProperty("maps", out JsonElement maps))
            {
                return asset;
            }
            foreach (JsonElement mapJson in maps.EnumerateArray())
            {
                InputActionMap map = asset.AddActionMap(Text(mapJson, "name"));
                if (Guid.TryParse(Text(mapJson, "id"), out Guid mapId))
                {
                    map.id = mapId;
                }
                if (mapJson.TryGetProperty("actions", out JsonElement actions))
                {
                    foreach (JsonElement actionJson in actions.EnumerateArray())
                    {
                        Enum.TryParse(Text(actionJson, "type") ?? "Value", true, out InputActionType type);
                        InputAction action = map.AddAction(Text(actionJson, "name"), type);
                        if (Guid.TryParse(Text(actionJson, "id"), out Guid actionId))
                        {
                            action.id = actionId;
                        }
                    }
                }
                if (mapJson.TryGetProperty("bindings", out JsonElement bindings))
                {
                    int bindingIndex = 0;
                    foreach (JsonElement bindingJson in bindings.EnumerateArray())
                    {
                        // A binding the file gives no id gets one from its map and place, the same on every load.
                        if (!Guid.TryParse(Text(bindingJson, "id"), out Guid bindingId))
                        {
                            bindingId = PlaceId(map.name, bindingIndex);
                        }
                        bindingIndex++;
                        InputAction action = map.FindAction(Text(bindingJson, "action") ?? string.Empty);
                        if (action == null)
                        {
                            continue;
                        }
                        action.AddBinding(new InputBinding(Text(bindingJson, "path"), action.name, Text(bindingJson, "groups"))
                        {
                            id = bindingId,
                            name = Text(bindingJson, "name"),
                            isComposite = Flag(bindingJson, "isComposite"),
                            isPartOfComposite = Flag(bindingJson, "isPartOfComposite"),
                        });
                    }
                }
            }
            return asset;
        }

        private IEnumerable<InputAction> AllActions()
        {
            foreach (InputActionMap map in _maps)
            {
                foreach (InputAction action in map.Actions)
                {
                    yield return action;
                }
            }
        }

        private static Guid PlaceId(string mapName, int bindingIndex)
        {
            using var md5 = System.Security.Cryptography.MD5.Create();
            return new Guid(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(mapName + "/" + bindingIndex)));
        }

        private static string Text(JsonElement element, string property)
        {
            return element.TryGetProperty(property, out JsonElement value) && value.ValueKind == JsonValueKind.String
                ? value.GetString()
                : null;
        }

        private static bool Flag(JsonElement element, string property)
        {
            return element.TryGetProperty(property, out JsonElement value) && value.ValueKind == JsonValueKind.True;
        }
    }
}
