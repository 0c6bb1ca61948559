namespace PriraTix.JalsaBex.Addins.Common.Extensions;

public static class ConversionExtensions
{
    /// <summary>
    /// Example: Math.PI radians gives 180 degrees.
    /// </summary>
    public static double ToDegrees(this double radians) => radians * 180.0 / Math.PI;

    public static double ToRadians(this double degrees) => degrees * Math.PI / 180.0;

    /// <summary>The value of <typeparamref name="TEnum"/> that has the same number as <paramref name="value"/>.</summary>
    public static TEnum CastEnum<TEnum>(this Enum value) where TEnum : struct, Enum => (TEnum)Enum.ToObject(typeof(TEnum), Convert.ToInt64(value));
}
