using System.Net;
using System.Net.Security;
using System.Text.RegularExpressions;

namespace PriraTix.JalsaBex.Addins.Common.Utils;

public static class CertificateHelper
{
    /// <summary>
    /// Uses TLS 1.2 and, in internal mode only, accepts the self-signed certificates of the internal environments.
    /// </summary>
    public static void ConfigureServerCertificateValidationCallback()
    {
        ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;

        if (RegistryHelper.GetIsInternalMode())
        {
            ServicePointManager.ServerCertificateValidationCallback = (sender, _, _, errors) =>
                errors is SslPolicyErrors.None
                || errors is SslPolicyErrors.RemoteCertificateChainErrors && sender is WebRequest request && IsInternalEnvironmentHost(request.RequestUri);
        }
    }

    /// <summary>Whether the address is on a host of an environment other than production; a core service's {0} stands for any data centre.</summary>
    private static bool IsInternalEnvironmentHost(Uri address) =>
        EnvironmentHelper.GetAllEnvironments().Where(e => e != EnvironmentHelper.ProductionEnvironment)
            .SelectMany(e => new[] { e.BaseWebAddress, e.BaseWebApiAddress, e.BaseIdentityServerAddress, e.BaseCoreServiceAddress })
            .Any(a => Regex.IsMatch(address.GetLeftPart(UriPartial.Authority) + "/", "^" + Regex.Escape(a).Replace(@"\{0}", "[^./]+") + "$", RegexOptions.IgnoreCase));
}
