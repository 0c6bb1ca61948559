using System.Net;
using System.Net.Security;

namespace PriraTix.JalsaBex.Addins.Common.Utils;

public static class CertificateHelper
{
    /// <summary>
    /// Uses TLS 1.2 and, in internal mode only, accepts the self-signed certificates of the internal environments.
    /// </summary>
    public static void ConfigureServerCertificateValidationCallback()
    {
        // The |= operator adds TLS 1.2 to the protocols already enabled instead of replacing them.
        ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;

        // Outside internal mode the existing validation callback is left as it is.
        if (RegistryHelper.GetIsInternalMode())
        {
            ServicePointManager.ServerCertificateValidationCallback = (_, _, _, errors) =>
                errors is SslPolicyErrors.None or SslPolicyErrors.RemoteCertificateChainErrors;
        }
    }
}
