/*
 * Stores the last used environment id as a string value under a fixed key in the current user's
 * registry hive. Failures are written to the console and swallowed, and a failed read returns
 * null.
 */
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using Microsoft.Win32;
using System;

namespace PriraTix.JalsaBex.Addins.Common.Providers
{
    public class SharedSettingsRegistryProvider : ISharedSettingsProvider
    {
        private const string BASE_KEY_PATH = @"Software\PriraTix\JalsaBex\";
        private const string LAST_ENVIRONMENT_UNIQUE_ID = "LastEnvironmentUniqueId";
        public string GetLastEnvironmentUniqueId()
        {
            return GetValue(LAST_ENVIRONMENT_UNIQUE_ID);
        }

        public void SetLastEnvironmentUniqueId(string value)
        {
            SetValue(LAST_ENVIRONMENT_UNIQUE_ID, value);
        }

        private static void SetValue(string key, string value)
        {
            try
            {
                // CreateSubKey opens the key or creates it when absent, so the first write works
                // on a profile that has no key yet.
                using (RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(BASE_KEY_PATH))
                {
                    registryKey?.SetValue(key, value);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }
        private static string GetValue(string key)
        {
            try
            {
                using (RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(BASE_KEY_PATH))
                {
                    // OpenSubKey returns null when the key is absent, and the as cast gives null
                    // when the stored value is not a string.
                    return registryKey?.GetValue(key) as string;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
            return null;
        }
    }
}
