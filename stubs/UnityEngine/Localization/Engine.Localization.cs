// Stand-in helper, not a Unity API: the host loads string tables and sets the languages the game offers.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

namespace StandIn
{
    public static partial class Engine
    {
        /// <summary>Loads (or replaces) the entries of a string table for one locale ("en", "ru", ...).</summary>
        public static void LoadStringTable(string table, string locale, IDictionary<string, string> entries)
        {
            LocalizationSettings.LoadStringTable(table, locale, entries);
        }

        /// <summary>Sets the available locales by code (default: en, ru, zh, ja, ko); locales are named in English.</summary>
        public static void SetAvailableLocales(params string[] codes)
        {
            LocalizationSettings.SetAvailableLocales(codes.Select(Locale.CreateLocale));
        }

        /// <summary>Sets the available locales with the names the language menu shows.</summary>
        public static void SetAvailableLocales(IEnumerable<(string code, string localeName)> locales)
        {
            LocalizationSettings.SetAvailableLocales(locales.Select(l => Locale.CreateLocale(l.code, l.localeName)));
        }
    }
}
