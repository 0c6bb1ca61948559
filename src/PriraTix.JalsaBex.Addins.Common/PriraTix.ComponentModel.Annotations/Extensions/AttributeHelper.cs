using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace PriraTix.ComponentModel.Annotations.Extensions;

/// <summary>
/// Reads the description and display attributes of enum values.
/// </summary>
public static class AttributeHelper
{
    /// <summary>The [Description] of the value, or its name when it has none.</summary>
    public static string GetDescriptionAttribute<T>(this T value) where T : struct, Enum =>
        GetField(value)?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? value.ToString();

    /// <summary>The [Display] name of the value, read from its resources, or its name when it has none.</summary>
    public static string DisplayName<T>(this T value) where T : struct, Enum =>
        GetField(value)?.GetCustomAttribute<DisplayAttribute>()?.GetName() ?? value.ToString();

    /// <summary>
    /// The field is looked up by the value's name. A combined flags value or an undefined number
    /// has no such field, so callers fall back to ToString. A [Display] without a name also falls
    /// back.
    /// </summary>
    private static FieldInfo GetField<T>(T value) where T : struct, Enum => typeof(T).GetField(value.ToString());
}
