// Stand-in for UnityEngine.Localization.Locale and LocaleIdentifier (Localization package): a language the
// game offers, named by its code ("en", "ru", "zh", ...).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.Localization
{
    [Serializable]
    public struct LocaleIdentifier : IEquatable<LocaleIdentifier>
    {
        private readonly string _code;

        public LocaleIdentifier(string code)
        {
            _code = code;
        }

        public string Code => _code ?? string.Empty;

        /// <summary>Null when the runtime knows no culture of that code.</summary>
        public CultureInfo CultureInfo
        {
            get
            {
                try
                {
                    return string.IsNullOrEmpty(_code) ? null : CultureInfo.GetCultureInfo(_code);
                }
                catch (CultureNotFoundException)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Only strings convert to an identifier here; Unity also converts a CultureInfo and a
        /// SystemLanguage.
        /// </summary>
        public static implicit operator LocaleIdentifier(string code) => new LocaleIdentifier(code);

        public bool Equals(LocaleIdentifier other) => string.Equals(Code, other.Code, StringComparison.OrdinalIgnoreCase);

        public override bool Equals(object obj) => obj is LocaleIdentifier other && Equals(other);

        public override int GetHashCode() => Code.ToLowerInvariant().GetHashCode();

        public static bool operator ==(LocaleIdentifier a, LocaleIdentifier b) => a.Equals(b);

        public static bool operator !=(LocaleIdentifier a, LocaleIdentifier b) => !a.Equals(b);

        public override string ToString() => Code;
    }

    public class Locale : ScriptableObject
    {
        private static readonly Dictionary<string, string> EnglishNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["en"] = "English", ["ru"] = "Russian", ["zh"] = "Chinese", ["ja"] = "Japanese", ["ko"] = "Korean",
            ["de"] = "German", ["fr"] = "French", ["es"] = "Spanish", ["it"] = "Italian", ["pt"] = "Portuguese",
            ["pl"] = "Polish", ["cs"] = "Czech", ["tr"] = "Turkish", ["uk"] = "Ukrainian",
        };

        public LocaleIdentifier Identifier { get; set; }

        public string LocaleName { get; set; }

        /// <summary>A locale for the code, named in English ("Russian") unless a name is given.</summary>
        public static Locale CreateLocale(LocaleIdentifier identifier, string localeName = null)
        {
            var locale = CreateInstance<Locale>();
            locale.Identifier = identifier;
            locale.LocaleName = localeName
                ?? (EnglishNames.TryGetValue(identifier.Code, out string known) ? known : identifier.CultureInfo?.EnglishName ?? identifier.Code);
            locale.name = $"{locale.LocaleName} ({identifier.Code})";
            return locale;
        }

        public static Locale CreateLocale(string code) => CreateLocale(new LocaleIdentifier(code));

        public override string ToString() => LocaleName;
    }
}
