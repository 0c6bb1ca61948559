using System;
using System.Threading.Tasks;

namespace PriraTix.JalsaBex.Addins.Common.Authentication;

/// <summary>
/// StartListening returns the loopback base URL used as redirect URI; WaitIncomingRequestAsync
/// returns the received URL or body for the OIDC client to parse.
/// </summary>
public interface INetworkListener : IDisposable
{
    string StartListening();
    void StopListening();

    Task<string> WaitIncomingRequestAsync();

    /// <summary>
    /// Redirects the previous request to the URL specified.
    /// <para>For example, this method can be used to redirect the browser to a configured web page after a login or logout.</para>
    /// </summary>
    /// <param name="url">The URL.</param>
    Task RedirectPreviousRequestAsync(string url);
}
