/*
 * Fills the same loopback callback role with a raw TcpListener: it binds an OS-chosen loopback
 * port, accepts one connection, reads a single buffer of the HTTP request and takes the target out
 * of the request line. The accepted client is kept so that RedirectPreviousRequestAsync can write
 * a hand-built 302 reply on the same connection.
 */
using PriraTix.JalsaBex.Data.Exceptions;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace PriraTix.JalsaBex.Addins.Common.Authentication;

public sealed class TcpListenerWrapper : INetworkListener
{
    private TcpListener tcpListener;
    private TcpClient tcpClient;

    private static readonly char[] RequestLineSeparator = { ' ' };

    public string StartListening()
    {
        tcpListener?.Stop();
        tcpListener = new TcpListener(IPAddress.Loopback, 0);
        tcpListener.Start();

        return $"http://{IPAddress.Loopback}:{((IPEndPoint)tcpListener.LocalEndpoint).Port}";
    }

    public void StopListening()
    {
        tcpListener?.Stop();
    }

    public async Task<string> WaitIncomingRequestAsync()
    {
        // Drops any earlier connection before waiting for the next one.
        tcpClient?.Close();
        tcpClient = await tcpListener.AcceptTcpClientAsync();

        return ParseRequestedUri(await ReadRequestAsync());
    }

    private async Task<string> ReadRequestAsync()
    {
        // A single read is taken, so only what arrives in that first read, up to the receive
        // buffer size, is parsed.
        var buffer = new byte[tcpClient.ReceiveBufferSize];
        var stream = tcpClient.GetStream();
        stream.ReadTimeout = 3000;  // workaround for chrome's funky pre-connect socket behaviour (3s timeout seems enough for lanconnections)
        stream.WriteTimeout = 3000;
        int bytesRead;
        try
        {
            bytesRead = stream.Read(buffer, 0, tcpClient.ReceiveBufferSize);
        }
        catch (IOException exception) when ((exception.InnerException as SocketException)?.SocketErrorCode == SocketError.TimedOut)
        {
            // timeout from chrome's preconnect socket (see above). Since the socket used for pre-connection does not send any request,
            // the login process waits forever for it to send something. To work around this only use the socket from the second connection.
            stream.Close();
            tcpClient.Close();
            // The replacement connection is read once more; a second timeout is not caught and
            // propagates.
            tcpClient = await tcpListener.AcceptTcpClientAsync();
            stream = tcpClient.GetStream();
            stream.ReadTimeout = 3000;
            stream.WriteTimeout = 3000;
            bytesRead = stream.Read(buffer, 0, tcpClient.ReceiveBufferSize);
        }

        return Encoding.UTF8.GetString(buffer, 0, bytesRead);
    }

    private static string ParseRequestedUri(string rawRequest)
    {
        var requestLine = new StringReader(rawRequest).ReadLine();

        // The target is the second space-separated token, e.g. "GET /?a=1 HTTP/1.1" gives "/?a=1";
        // an empty request yields null and throws.
        var requestedUri = requestLine?
            .Split(RequestLineSeparator, StringSplitOptions.RemoveEmptyEntries)
            .Skip(1)
            .FirstOrDefault();

        if (requestedUri == null)
        {
            throw new LoginException($@"Parsed request URI is null, raw request: ""{rawRequest}"".");
        }

        return requestedUri;
    }

    public async Task RedirectPreviousRequestAsync(string url)
    {
        await Task.Run(() =>
        {
            // The writer uses UTF-8 without a byte order mark, and disposing it flushes the reply
            // and closes the client stream.
            using var writer = new StreamWriter(tcpClient.GetStream(), new UTF8Encoding(encoderShouldEmitUTF8Identifier: false));

            writer.Write("HTTP/1.1 302 Found");
            writer.Write(Environment.NewLine);
            writer.Write($"Location: {url}");
            writer.Write(Environment.NewLine);
            writer.Write("Content-Length: 0");
            writer.Write(Environment.NewLine);
            writer.Write(Environment.NewLine);
        });

    }

    public void Dispose()
    {
        tcpClient?.Close();
        tcpListener?.Stop();
    }
}
