namespace PriraTix.JalsaBex.Addins.Common.Models;

/// <summary>
/// The checks the view-in-model validator runs on a viewpoint; all on by default.
/// </summary>
public class ViewpointDebuggerOptions
{
    /// <summary>
    /// Every check defaults to true, so a new instance runs all of them until one is switched off.
    /// </summary>
    public bool CheckCameraInformation { get; set; } = true;

    public bool CheckDocumentIsOpen { get; set; } = true;

    public bool CheckNullState { get; set; } = true;

    public bool CheckViewType { get; set; } = true;
}
