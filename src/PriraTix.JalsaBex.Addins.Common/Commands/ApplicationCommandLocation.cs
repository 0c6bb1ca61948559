namespace PriraTix.JalsaBex.Addins.Common.Commands;

/// <summary>
/// Specifies a location that will be used to execute an application command
/// </summary>
public enum ApplicationCommandLocation
{
    /// <summary>
    /// The button in the jalsaBex left navigation panel
    /// </summary>
    AddButton
}
