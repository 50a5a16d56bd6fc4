using Combat;
using UnityEngine.Localization;

/// <summary>
/// The UI words that the code puts together into texts, looked up in the "UI" string table in the selected language.
/// </summary>
public static class StringDictionary
{
    private const string TableName = "UI";

    private static readonly LocalizedString _cooldown = new LocalizedString(TableName, "Cooldown");
    private static readonly LocalizedString _secondsShort = new LocalizedString(TableName, "SecondsShort");
    private static readonly LocalizedString _swordName = new LocalizedString(TableName, "SwordName");
    private static readonly LocalizedString _spearName = new LocalizedString(TableName, "SpearName");

    public static string Cooldown => _cooldown.GetLocalizedString();

    /// <summary>
    /// The unit written right after a number of seconds, e.g. the "s" of "5s".
    /// </summary>
    public static string SecondsShort => _secondsShort.GetLocalizedString();

    public static string SwordName => _swordName.GetLocalizedString();

    public static string SpearName => _spearName.GetLocalizedString();

    /// <summary>
    /// The entry "FuryEffect_" followed by the effect's name; empty for no effect.
    /// </summary>
    public static string GetFuryEffectDescription(FuryModeEffect effect)
    {
        if (effect == FuryModeEffect.None)
        {
            return string.Empty;
        }
        return new LocalizedString(TableName, "FuryEffect_" + effect).GetLocalizedString();
    }
}
