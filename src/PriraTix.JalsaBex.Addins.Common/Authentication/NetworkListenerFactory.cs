/*
 * Chooses the loopback listener: a registry setting of httplistener or tcplistener, compared
 * case-insensitively, wins; otherwise HttpListener is used if a trial start succeeds, else the TCP
 * listener.
 */
using PriraTix.JalsaBex.Addins.Common.Utils;
using System;
using System.Net;

namespace PriraTix.JalsaBex.Addins.Common.Authentication;

public class NetworkListenerFactory : INetworkListenerFactory
{
    public INetworkListener Create()
    {
        var specifiedListenerType = RegistryHelper.GetSpecifiedNetworkListener()?.ToLowerInvariant();

        switch (specifiedListenerType)
        {
            case "httplistener":
                return new HttpListenerWrapper();
            case "tcplistener":
                return new TcpListenerWrapper();
        }

        if (!CanUseHttpListener())
        {
            return new TcpListenerWrapper();
        }

        return new HttpListenerWrapper();
    }

    /// <summary>
    /// Starts and disposes a throwaway listener; only HttpListenerException marks it unusable, and
    /// other errors propagate.
    /// </summary>
    private static bool CanUseHttpListener()
    {
        try
        {
            using var httpListenerWrapper = new HttpListenerWrapper();
            httpListenerWrapper.StartListening();
        }
        catch (HttpListenerException)
        {
            return false;
        }

        return true;
    }
}
