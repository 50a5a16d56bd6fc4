// Stand-in helper, not a Unity API: the host loads string tables.
using System.Collections.Generic;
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
    }
}
