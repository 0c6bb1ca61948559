/*
 * Listens on a loopback HTTP address for a single browser request, using HttpListener.
 * StartListening picks a free port and starts listening, WaitIncomingRequestAsync captures the
 * next request and keeps its context, and RedirectPreviousRequestAsync answers that same context
 * with a redirect, so the calls must run in this order.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace PriraTix.JalsaBex.Addins.Common.Authentication;

public sealed class HttpListenerWrapper : INetworkListener
{
    private HttpListener listener;
    private HttpListenerContext httpListenerContext;

    public string StartListening()
    {
        // Closes any earlier listener so that repeated starts do not leave an old prefix
        // registered.
        listener?.Close();

        string redirectUrl = GenerateRedirectUrl();

        listener = new HttpListener();
        listener.Prefixes.Add(redirectUrl + "/");
        listener.TimeoutManager.IdleConnection = TimeSpan.FromMinutes(2);
        listener.Start();

        return redirectUrl;
    }

    private static string GenerateRedirectUrl()
    {
        var port = GetRandomUnusedPort();
        return $"http://127.0.0.1:{port}";
    }

    /// <summary>
    /// Binding port 0 makes the OS choose a free port; the probe listener is stopped so that
    /// HttpListener can then take that port.
    /// </summary>
    private static int GetRandomUnusedPort()
    {
#pragma warning disable CA1416
        try
        {
            // Creating a loopback endpoint with port '0' lets the system assign an available port.
            var endpoint = new TcpListener(IPAddress.Loopback, 0);
            endpoint.Start();
            var port = ((IPEndPoint)endpoint.LocalEndpoint).Port;
            endpoint.Stop();

            return port;
        }
        catch (SocketException)
        {
            // if there is no unused port, fall through to the exception below
        }
#pragma warning restore CA1416

        throw new InvalidOperationException("No port within the acceptable range is available.");
    }

    public void StopListening()
    {
        listener ?.Stop();
    }

    public async Task<string> WaitIncomingRequestAsync()
    {
        httpListenerContext = await listener.GetContextAsync();

        return await GetRequestedUrlAsync(httpListenerContext.Request);
    }

    /// <summary>
    /// A request with a body returns the body text instead of the URL, so the caller gets the
    /// response parameters either way.
    /// </summary>
    private static async Task<string> GetRequestedUrlAsync(HttpListenerRequest request)
    {
        if (!request.HasEntityBody)
        {
            return request.RawUrl;
        }

        using var body = request.InputStream;
        using var reader = new StreamReader(body, request.ContentEncoding);
        return await reader.ReadToEndAsync();
    }

    public async Task RedirectPreviousRequestAsync(string url)
    {
        await Task.Run(() =>
        {
            // Null-conditional, so a redirect without a previously received request does nothing.
            httpListenerContext?.Response.Redirect(url);
            httpListenerContext?.Response.Close();
        });
    }

    public void Dispose()
    {
        ((IDisposable)listener)?.Dispose();
    }
}
