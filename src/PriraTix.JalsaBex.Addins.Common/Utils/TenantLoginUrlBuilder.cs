using System.Globalization;

namespace PriraTix.JalsaBex.Addins.Common.Utils;

/// <summary>
/// Both query values are escaped, so a return address with its own query stays a single parameter.
/// </summary>
public static class TenantLoginUrlBuilder
{
    /// <summary>
    /// Address of the website page that signs the user in to a Microsoft Entra tenant, then continues to the add-in's sign-in address.
    /// </summary>
    public static string Build(string baseWebAddress, CultureInfo culture, string tenantId, string startLoginUrl) =>
        $"{baseWebAddress.TrimEnd('/')}/{culture.Name}/Account/TenantLogin?tenantId={Uri.EscapeDataString(tenantId)}&returnUrl={Uri.EscapeDataString(startLoginUrl)}";
}
