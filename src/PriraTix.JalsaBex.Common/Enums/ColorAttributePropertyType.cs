namespace PriraTix.JalsaBex.Common.Enums
{
    /// <summary>
    /// The issue attribute whose color is shown for a project's issues (WCF contracts).
    /// </summary>
    public enum ColorAttributePropertyType
    {
        Priority = 1,
        Zone = 2,
        Phase = 3,
        Status = 4,
        Type = 5
    }
}
