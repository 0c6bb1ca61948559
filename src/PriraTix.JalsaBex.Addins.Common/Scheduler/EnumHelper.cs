namespace PriraTix.JalsaBex.Addins.Common.Scheduler;

/// <summary>
/// Reads an enum value from its name, or from the comma separated names of a flags value.
/// </summary>
public static class EnumHelper<TEnum> where TEnum : struct, Enum
{
    /// <summary>
    /// Matches names case-insensitively. Throws on null, empty or unknown names.
    /// </summary>
    public static TEnum Parse(string value)
    {
        return (TEnum)Enum.Parse(typeof(TEnum), value, true);
    }
}
