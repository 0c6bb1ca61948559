using PriraTix.JalsaBex.Addins.Common.Publishing;

namespace PriraTix.JalsaBex.Addins.Common.Models.Publishing;

/// <summary>
/// Result of the export and upload of one IFC file
/// </summary>
public class IfcPublishResult : WithExceptionInfoBase
{
    public PublishableIfc Item { get; }

    /// <summary>
    /// Id of the project 3D model the IFC file was published to
    /// </summary>
    public int? ProjectModelId { get; }

    /// <summary>
    /// projectModelId stays null unless the caller passes one.
    /// </summary>
    public IfcPublishResult(PublishableIfc item, int? projectModelId = null)
    {
        Item = item;
        ProjectModelId = projectModelId;
    }
}
