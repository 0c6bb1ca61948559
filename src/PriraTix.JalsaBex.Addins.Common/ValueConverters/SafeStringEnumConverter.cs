using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PriraTix.JalsaBex.Addins.Common.ValueConverters;

/// <summary>
/// Reads enums written as names or numbers; a value this version does not know becomes the enum's default value
/// instead of failing the whole response.
/// </summary>
public class SafeStringEnumConverter : StringEnumConverter
{
    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        try
        {
            return base.ReadJson(reader, objectType, existingValue, serializer);
        }
        catch (JsonSerializationException)
        {
            // A nullable enum also falls back to zero, not to null.
            var enumType = Nullable.GetUnderlyingType(objectType) ?? objectType;
            // The zero value is returned even when no member is defined as zero.
            return Activator.CreateInstance(enumType);
        }
    }
}
