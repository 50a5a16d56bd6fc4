// Stand-in for UnityEngine.Localization.Settings.LocalizationSettings and LocalesProvider (Localization
// package): the available locales, the selected one (changing it raises SelectedLocaleChanged), and the
// loaded string tables; an entry missing from the selected locale's table comes from English, the fallback
// locale. Initialization is complete from the start.
using System;
using System.Collections.Generic;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.Localization.Settings
{
    public class LocalizationSettings : ScriptableObject
    {
        private static readonly string[] DefaultLocaleCodes = { "en", "ru", "zh", "ja", "ko" };

        private static readonly Dictionary<(string table, string locale), Dictionary<string, string>> Tables =
            new Dictionary<(string table, string locale), Dictionary<string, string>>();

        private static LocalizationSettings _instance;
        private static LocalesProvider _availableLocales;
        private static Locale _selectedLocale;

        public static event Action<Locale> SelectedLocaleChanged;

        /// <summary>Raised when the selected locale changes or a string table is loaded.</summary>
        internal static event Action StringsChanged;

        public static LocalizationSettings Instance => _instance ??= CreateInstance<LocalizationSettings>();

        public static LocalesProvider AvailableLocales
        {
            get
            {
                if (_availableLocales == null)
                {
                    _availableLocales = new LocalesProvider();
                    foreach (string code in DefaultLocaleCodes)
                    {
                        _availableLocales.AddLocale(Locale.CreateLocale(code));
                    }
                }
                return _availableLocales;
            }
        }

        /// <summary>English when available, else the first locale, until one is selected; setting null returns to that.</summary>
        public static Locale SelectedLocale
        {
            get => (_selectedLocale is null ? null : AvailableLocales.GetLocale(_selectedLocale.Identifier)) ?? StartupLocale;
            set
            {
                Locale before = SelectedLocale;
                _selectedLocale = value;
                Locale after = SelectedLocale;
                if (after != before)
                {
                    SelectedLocaleChanged?.Invoke(after);
                    StringsChanged?.Invoke();
                }
            }
        }

        public static AsyncOperationHandle<LocalizationSettings> InitializationOperation =>
            new AsyncOperationHandle<LocalizationSettings>(Instance);

        private static Locale StartupLocale => AvailableLocales.GetLocale("en") ?? (AvailableLocales.Locales.Count > 0 ? AvailableLocales.Locales[0] : null);

        internal static void LoadStringTable(string table, string localeCode, IDictionary<string, string> entries)
        {
            Tables[(table, localeCode.ToLowerInvariant())] = new Dictionary<string, string>(entries);
            StringsChanged?.Invoke();
        }

        /// <summary>The entry of the selected locale's table; one that table lacks comes from the fallback locale (English).</summary>
        internal static bool TryGetEntry(string table, string key, out string text)
        {
            return TryGetEntry(SelectedLocale, table, key, out text) || TryGetEntry(StartupLocale, table, key, out text);
        }

        private static bool TryGetEntry(Locale locale, string table, string key, out string text)
        {
            text = null;
            return locale != null
                && Tables.TryGetValue((table, locale.Identifier.Code.ToLowerInvariant()), out Dictionary<string, string> entries)
                && entries.TryGetValue(key, out text);
        }
    }

    public class LocalesProvider
    {
        public List<Locale> Locales { get; } = new List<Locale>();

        /// <summary>The locale of that code, or null.</summary>
        public Locale GetLocale(LocaleIdentifier id)
        {
            return Locales.Find(l => l && l.Identifier == id);
        }

        public void AddLocale(Locale locale)
        {
            if (locale && GetLocale(locale.Identifier) == null)
            {
                Locales.Add(locale);
            }
        }
    }
}
