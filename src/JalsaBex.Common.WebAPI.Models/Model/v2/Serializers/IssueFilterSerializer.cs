/*
 * Turns an IssueFilterSummary into query-string pairs. Reflection collects every public instance
 * property whose value is not null, and each one gets a key of "filters." plus the property name.
 * A collection value expands into one pair per element, so a key can repeat. Every value goes
 * through StringifyObject, which writes DateTime values as UTC RFC1123 text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace JalsaBex.Common.WebAPI.Models.Model.v2.Serializers
{
    public class IssueFilterSerializer
    {
        public List<KeyValuePair<string, string>> SerializeFilterForQueryParams(IssueFilterSummary filters)
        {
            var paramsSerialized = new List<KeyValuePair<string, string>>();

            foreach (var propertyValue in GetPropertiesAndValues(filters))
            {
                var propertyInfo = propertyValue.Key;
                var value = propertyValue.Value;

                var keyName = "filters." + propertyInfo.Name;

                // Strings implement IEnumerable of char, so they are excluded here; otherwise
                // "abc" would become three pairs. A property P holding {3, 5} yields
                // ("filters.P","3") and ("filters.P","5"), while an empty collection yields none.
                if(!(value is string) && value is IEnumerable enumerableValue)
                {
                    var arrayValueSerializables = CastIEnumerableToStrings(enumerableValue);

                    paramsSerialized.AddRange(arrayValueSerializables.Select(sv => new KeyValuePair<string, string>(keyName, sv)));
                    continue;
                }
                
                paramsSerialized.Add(new KeyValuePair<string, string>(keyName, StringifyObject(value)));
            }

            return paramsSerialized;
        }

        private static Dictionary<PropertyInfo, object> GetPropertiesAndValues(IssueFilterSummary filters)
        {
            // GetType returns the runtime type, so properties declared on subclasses are
            // serialized too.
            var type = filters.GetType();
            var propertiesAndValues = new Dictionary<PropertyInfo, object>();

            foreach (var propertyInfo in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var value = propertyInfo.GetValue(filters);
                // Null values are skipped, so filters that are not set add no pairs.
                if (value != null)
                {
                    propertiesAndValues.Add(propertyInfo, value);
                }
            }

            return propertiesAndValues;
        }

        private static IEnumerable<string> CastIEnumerableToStrings(IEnumerable list)
        {
            var values = new List<string>();

            foreach (var value in list)
            {
                values.Add(StringifyObject(value));
            }

            return values;
        }

        private static string StringifyObject(object value)
        {
            if(value is DateTime dateTimeValue)
            {
                // The "R" format labels the text GMT but does not convert it, so the value is
                // converted to UTC first.
                return dateTimeValue.ToUniversalTime().ToString("R");
            }

            return value.ToString();
        }
    }
}
