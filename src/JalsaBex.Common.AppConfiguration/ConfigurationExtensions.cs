/*
 * Parses a configuration element's value as an integer, otherwise returning the given default.
 */
using System.Configuration;

namespace JalsaBex.Common.AppConfiguration
{
    public static class ConfigurationExtensions
    {
        public static int ValueAsInteger(this KeyValueConfigurationElement source, int? defaultValueIfMissing = default)
        {
            var value = source?.Value;

            if (value != null && int.TryParse(value, out var intValue))
            {
                return intValue;
            }

            // With no default given this yields 0, for example for "abc".
            return defaultValueIfMissing.GetValueOrDefault();
        }
    }
}
