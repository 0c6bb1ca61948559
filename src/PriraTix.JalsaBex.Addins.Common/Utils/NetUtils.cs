using System.Net.Http;

namespace PriraTix.JalsaBex.Addins.Common.Utils;

/// <summary>
/// Downloads of the files the Web API hands out as plain URLs (element lists, images).
/// </summary>
public static class NetUtils
{
    /// <summary>
    /// One client is shared by every download, so each call does not set up its own connections.
    /// </summary>
    private static readonly HttpClient HttpClient = new();

    public static Task<byte[]> DownloadBytesAsync(string url)
    {
        return HttpClient.GetByteArrayAsync(url);
    }
}
