// Stand-in for UnityEngine.Localization.LocalizedString (Localization package): a reference to an entry of a
// string table. It answers with the entry of the selected locale's table where one is loaded, else with its
// entry key; "{Name}", "{0}" and "{0.Name}" placeholders take the arguments' values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;

namespace UnityEngine.Localization
{
    [Serializable]
    public class LocalizedString
    {
        private static readonly Regex Placeholder = new Regex(@"\{([^{}:]+)(?::([^{}]*))?\}");

        private readonly List<ChangeHandler> _handlers = new List<ChangeHandler>();

        public delegate void ChangeHandler(string value);

        public LocalizedString()
        {
        }

        public LocalizedString(TableReference tableReference, TableEntryReference entryReference)
        {
            TableReference = tableReference;
            TableEntryReference = entryReference;
        }

        public TableReference TableReference { get; set; }

        public TableEntryReference TableEntryReference { get; set; }

        public IList<object> Arguments { get; set; }

        public bool IsEmpty => TableReference.IsEmpty || TableEntryReference.IsEmpty;

        /// <summary>Adding a handler calls it at once with the current text; it is called again on every change.</summary>
        public event ChangeHandler StringChanged
        {
            add
            {
                if (value == null)
                {
                    return;
                }
                if (_handlers.Count == 0)
                {
                    LocalizationSettings.StringsChanged += OnStringsChanged;
                }
                _handlers.Add(value);
                value(GetLocalizedString());
            }
            remove
            {
                if (_handlers.Remove(value) && _handlers.Count == 0)
                {
                    LocalizationSettings.StringsChanged -= OnStringsChanged;
                }
            }
        }

        public string GetLocalizedString() => GetLocalizedString(Arguments);

        public string GetLocalizedString(IList<object> arguments)
        {
            string key = TableEntryReference.KeyText;
            if (!LocalizationSettings.TryGetEntry(TableReference.TableCollectionName ?? string.Empty, key, out string text))
            {
                // A missing entry gives its bare key here, while Unity by default gives a "No
                // translation found" message.
                return key;
            }
            return arguments == null || arguments.Count == 0 ? text : Format(text, arguments);
        }

        /// <summary>Calls the StringChanged handlers with the current text; false when there are none.</summary>
        public bool RefreshString()
        {
            if (_handlers.Count == 0)
            {
                return false;
            }
            string value = GetLocalizedString();
            foreach (ChangeHandler handler in _handlers.ToArray())
            {
                handler(value);
            }
            return true;
        }

        public override string ToString() => $"{TableReference}/{TableEntryReference}";

        private void OnStringsChanged()
        {
            RefreshString();
        }

        private static string Format(string text, IList<object> arguments)
        {
            // Placeholders are replaced in every entry here, while Unity gives "{Name}" selectors
            // only to entries marked as smart strings and uses plain string formatting for the
            // rest.
            return Placeholder.Replace(text, match =>
            {
                if (!TryResolve(match.Groups[1].Value.Trim(), arguments, out object value))
                {
                    return match.Value;
                }
                string format = match.Groups[2].Success ? match.Groups[2].Value : null;
                // Values are formatted with the invariant culture here, while Unity's smart
                // strings use the selected locale's culture.
                return value is IFormattable formattable
                    ? formattable.ToString(format, CultureInfo.InvariantCulture)
                    : value?.ToString() ?? string.Empty;
            });
        }

        // "0" is the first argument, "Name" a member of the first argument that has one, "0.Name" a member of the first.
        private static bool TryResolve(string selector, IList<object> arguments, out object value)
        {
            string[] parts = selector.Split('.');
            int start;
            if (int.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out int index))
            {
                if (index >= arguments.Count)
                {
                    value = null;
                    return false;
                }
                value = arguments[index];
                start = 1;
            }
            else
            {
                value = null;
                bool found = false;
                foreach (object argument in arguments)
                {
                    if (TryMember(argument, parts[0], out value))
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    return false;
                }
                start = 1;
            }
            for (int i = start; i < parts.Length; i++)
            {
                if (!TryMember(value, parts[i], out value))
                {
                    return false;
                }
            }
            return true;
        }

        private static bool TryMember(object target, string member, out object value)
        {
            value = null;
            switch (target)
            {
                case null:
                    return false;
                case IDictionary dictionary when dictionary.Contains(member):
                    value = dictionary[member];
                    return true;
            }
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;
            Type type = target.GetType();
            PropertyInfo property = type.GetProperty(member, flags);
            if (property != null && property.GetIndexParameters().Length == 0)
            {
                value = property.GetValue(target);
                return true;
            }
            FieldInfo field = type.GetField(member, flags);
            if (field != null)
            {
                value = field.GetValue(target);
                return true;
            }
            return false;
        }
    }
}
