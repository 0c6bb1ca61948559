using JalsaBex.Common.WebAPI.Models.Model.v2;

namespace PriraTix.JalsaBex.Addins.Common.Models;

/// <summary>An issue to create, with the images of its viewpoints in the same order.</summary>
public class IssueCreationDto
{
    public IssueSummaryInputFull IssueSummary { get; set; }

    public ICollection<byte[]> ViewpointsSnapshots { get; set; }
}

/// <summary>An issue to update, with the new images of its annotated viewpoints in the same order.</summary>
public class IssueUpdateDto
{
    /// <summary>
    /// Id of the issue to update.
    /// </summary>
    public int IssueId { get; set; }

    public IssueInputUpdateFull IssueSummaryPropertiesWithViewpoints { get; set; }

    public ICollection<byte[]> ViewpointsSnapshots { get; set; }
}

/// <summary>
/// A viewpoint to create, with its image.
/// </summary>
public class ViewpointCreationDto
{
    public ViewpointInput Viewpoint { get; set; }

    public byte[] ViewpointSnapshot { get; set; }
}

/// <summary>
/// The same content as a creation, plus the id of the viewpoint it replaces.
/// </summary>
public class ViewpointUpdateDto : ViewpointCreationDto
{
    public int ViewpointId { get; set; }
}

/// <summary>A page of the issue list with the counts the Web API gives in its pagination header.</summary>
public class IssuesListResult
{
    public List<IssueSummary> Issues { get; set; }

    public int UserProjectIssuesCount { get; set; }

    public int TotalProjectIssuesCount { get; set; }
}

/// <summary>The capabilities of a user in a project, by activity centre.</summary>
public class ProjectUserCapabilityDto
{
    public ICollection<ActivityCenterCapabilityGroupDto> ActivityCenters { get; set; }
}

/// <summary>
/// The capabilities, as strings, that the user has in one activity centre.
/// </summary>
public class ActivityCenterCapabilityGroupDto
{
    public ActivityCenter ActivityCenter { get; set; }

    public ICollection<string> Capabilities { get; set; }
}
