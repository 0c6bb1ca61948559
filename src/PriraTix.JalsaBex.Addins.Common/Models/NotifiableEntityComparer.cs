namespace PriraTix.JalsaBex.Addins.Common.Models;

/// <summary>
/// Orders the names of the users and teams that can be notified alphabetically, ignoring case.
/// </summary>
public class NotifiableEntityComparer : IComparer<string>
{
    public int Compare(string x, string y)
    {
        // Uses the current culture, so the order can differ between user languages.
        return StringComparer.CurrentCultureIgnoreCase.Compare(x, y);
    }
}
