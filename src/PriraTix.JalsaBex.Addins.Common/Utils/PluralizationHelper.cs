namespace PriraTix.JalsaBex.Addins.Common.Utils;

/// <summary>
/// English plural forms of the texts that count things.
/// </summary>
public static class PluralizationHelper
{
    /// <summary>
    /// Only 1 and -1 take the singular. Pluralize("issue", 0) gives "issues" and Pluralize("issue",
    /// 1) gives "issue".
    /// </summary>
    public static bool IsQuantityPlural(int count) => count != 1 && count != -1;

    /// <summary>"s" when <paramref name="count"/> asks for the plural, otherwise nothing.</summary>
    public static string GetPluralWordEnding(int count) => IsQuantityPlural(count) ? "s" : string.Empty;

    public static string Pluralize(string word, int count) => word + GetPluralWordEnding(count);
}
