/*
 * Saves, reads and deletes sign-in credentials in the current user's registry, with one subkey per
 * storage key holding the user name and the refresh token. The token is encrypted with DPAPI for
 * the current Windows user and stored as Base64, so it can be decrypted only under that user. The
 * category overloads build the storage key and then call the string-key overloads.
 */
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;
using PriraTix.JalsaBex.Addins.Common.Models;

namespace PriraTix.JalsaBex.Addins.Common.Authentication;

/// <summary>
/// Keeps the refresh tokens of the signed-in users under HKCU\Software\PriraTix\JalsaBex\Credentials,
/// encrypted for the current Windows user.
/// </summary>
public static class CredentialStorage
{
    private const string BASE_KEY_PATH = @"Software\PriraTix\JalsaBex\Credentials\";
    private const string USER_VALUE = "User";
    private const string TOKEN_VALUE = "Token";

    public static string GetInteractiveCredentialStorageKey(string environmentId) => GetStorageKey(CredentialCategory.Interactive, environmentId, null);

    public static void SaveToken(string storageKey, string refreshToken, string user)
    {
        using var key = Registry.CurrentUser.CreateSubKey(BASE_KEY_PATH + storageKey);
        key.SetValue(USER_VALUE, user ?? string.Empty);
        key.SetValue(TOKEN_VALUE, Protect(refreshToken));
    }

    public static void SaveToken(CredentialCategory category, string environmentId, string user, string refreshToken) =>
        SaveToken(GetStorageKey(category, environmentId, user), refreshToken, user);

    /// <summary>
    /// Returns null when the subkey or its Token value is missing. A token saved as null reads back
    /// as a credential with a null token, and an empty user reads back as a null user.
    /// </summary>
    public static Credential GetStoredCredentials(string storageKey)
    {
        using var key = Registry.CurrentUser.OpenSubKey(BASE_KEY_PATH + storageKey);
        if (key?.GetValue(TOKEN_VALUE) is not string token)
        {
            return null;
        }

        var user = key.GetValue(USER_VALUE) as string;
        return new Credential(storageKey, string.IsNullOrEmpty(user) ? null : user, Unprotect(token));
    }

    public static Credential GetStoredCredentials(CredentialCategory category, string environmentId, string user) =>
        GetStoredCredentials(GetStorageKey(category, environmentId, user));

    /// <summary>
    /// Deletes the subkey and everything under it; with the false flag, a missing subkey is not an
    /// error.
    /// </summary>
    public static void Clear(string storageKey) => Registry.CurrentUser.DeleteSubKeyTree(BASE_KEY_PATH + storageKey, false);

    /// <summary>
    /// Interactive credentials are kept once per environment, whatever the user: environment "eu"
    /// gives "eu_Interactive". Other categories add the user, so category C and user "u1" give
    /// "eu_C_u1".
    /// </summary>
    private static string GetStorageKey(CredentialCategory category, string environmentId, string user) =>
        category == CredentialCategory.Interactive ? $"{environmentId}_{category}" : $"{environmentId}_{category}_{user}";

    private static string Protect(string value) =>
        value is null ? string.Empty : Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(value), null, DataProtectionScope.CurrentUser));

    private static string Unprotect(string value) =>
        string.IsNullOrEmpty(value) ? null : Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(value), null, DataProtectionScope.CurrentUser));
}
