using Microsoft.Win32;

namespace PriraTix.JalsaBex.Addins.Common.Utils;

/// <summary>
/// Reads and writes the add-ins' settings under HKCU\Software\PriraTix\JalsaBex.
/// </summary>
public static class RegistryHelper
{
    private const string BASE_KEY_PATH = @"Software\PriraTix\JalsaBex\";
    private const string NETWORK_LISTENER = "NetworkListener";
    private const string INTERNAL_MODE = "InternalMode";

    /// <summary>The listener type ("HttpListener" or "TcpListener") forced for the sign-in redirect, if any.</summary>
    public static string GetSpecifiedNetworkListener() => GetValue(NETWORK_LISTENER) as string;

    /// <summary>Whether the internal environments may be chosen at sign-in.</summary>
    public static bool GetIsInternalMode() => bool.TryParse(GetValue(INTERNAL_MODE)?.ToString(), out var isInternal) && isInternal;

    /// <summary>
    /// The enum member's name is used as the registry value name.
    /// </summary>
    public static object GetValue(RegistryValueKeys key) => GetValue(key.ToString());

    public static void SetValue(RegistryValueKeys key, object value)
    {
        // CreateSubKey makes the key if it is missing. Values are always stored as text through
        // ToString, so readers such as GetIsInternalMode parse strings.
        using var registryKey = Registry.CurrentUser.CreateSubKey(BASE_KEY_PATH);
        registryKey?.SetValue(key.ToString(), value.ToString());
    }

    private static object GetValue(string name)
    {
        using var registryKey = Registry.CurrentUser.OpenSubKey(BASE_KEY_PATH);
        // A missing key or a missing value gives null.
        return registryKey?.GetValue(name);
    }
}
