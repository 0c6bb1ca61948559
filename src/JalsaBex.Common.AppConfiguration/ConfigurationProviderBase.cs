/*
 * Base for classes that read typed values from a configuration's appSettings through the
 * Configuration they share. Each reader falls back to a default, to null, or to a split list, and
 * a null Configuration makes every read throw.
 */
using System;
using System.Configuration;

namespace JalsaBex.Common.AppConfiguration
{
    public abstract class ConfigurationProviderBase
    {
        protected readonly Configuration Configuration;

        protected ConfigurationProviderBase(Configuration configuration)
        {
            Configuration = configuration;
        }

        protected int GetSettingInt(string settingName, int defaultValue)
        {
            // A missing key gives null here, and TryParse fails on null, so the default comes
            // back.
            var setting = Configuration.AppSettings.Settings[settingName];

            return int.TryParse(setting?.Value, out var result)
                ? result
                : defaultValue;
        }

        protected int? GetSettingInt(string settingName)
        {
            var setting = Configuration.AppSettings.Settings[settingName];

            // Null instead of a default lets callers tell an absent or unparsable setting apart.
            return int.TryParse(setting?.Value, out var result)
                ? result
                : (int?) null;
        }

        protected string GetSettingString(string settingName)
        {
            var setting = Configuration.AppSettings.Settings[settingName];
            return setting?.Value;
        }

        protected bool GetSettingBool(string settingName, bool defaultValue)
        {
            var setting = Configuration.AppSettings.Settings[settingName];

            return bool.TryParse(setting?.Value, out var result)
                ? result
                : defaultValue;
        }

        protected string[] GetSettingStringList(string settingName)
        {
            var value = GetSettingString(settingName);

            // "a,,b" gives "a" and "b", but "a, b" keeps " b" untrimmed.
            return value?.Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
