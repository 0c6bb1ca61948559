namespace PriraTix.JalsaBex.Addins.Common.Utils;

/// <summary>
/// "My Hub" becomes "My%20Hub". The slashes at each join are trimmed so exactly one remains.
/// </summary>
public static class UrlBuildingUtils
{
    /// <summary>
    /// Address of a page of the hub on the JalsaBex website.
    /// </summary>
    public static string BuildWebsiteUrl(string baseWebAddress, string urlSegment, string hubName) =>
        $"{baseWebAddress.TrimEnd('/')}/{Uri.EscapeDataString(hubName)}/{urlSegment.TrimStart('/')}";
}
