using PriraTix.JalsaBex.Data.ExternalServiceObjects;

namespace PriraTix.JalsaBex.Addins.Common.Models;

/// <summary>
/// What a host must read from its active view to build a viewpoint.
/// </summary>
public class ModelViewInformationRequested
{
    public ModelViewInformationRequested()
    {
    }

    public ModelViewInformationRequested(IProgress<ReportProgress> progress)
    {
        Progress = progress;
    }

    /// <summary>
    /// Null when the parameterless constructor is used, so readers must check it before reporting.
    /// </summary>
    public IProgress<ReportProgress> Progress { get; }

    public bool SnapshotRequested { get; private set; }

    public bool CameraInformationRequested { get; private set; }

    public bool SelectedElementsRequested { get; private set; }

    public bool ViewStateRequested { get; set; }

    /// <summary>Whether the snapshot shows only the visible part of the view rather than the whole view.</summary>
    public bool SnapshotIncludesOnlyVisiblePortionOfView { get; set; }

    public bool ViewCommentsRequested { get; private set; }

    public Point3D ManualLocation { get; private set; }

    /// <summary>Requests the snapshot and the camera; <paramref name="include"/> limits the snapshot to the visible part of the view.</summary>
    public ModelViewInformationRequested IncludeSnapshotAndCameraInformation(bool include = true)
    {
        // Both request flags are set whatever include says. Only the visible-portion flag follows
        // include.
        SnapshotRequested = true;
        CameraInformationRequested = true;
        SnapshotIncludesOnlyVisiblePortionOfView = include;
        return this;
    }

    public ModelViewInformationRequested IncludeCameraInformation(bool include = true)
    {
        // Passing false clears the flag, even one set by IncludeSnapshotAndCameraInformation, so
        // the order of calls matters.
        CameraInformationRequested = include;
        return this;
    }

    public ModelViewInformationRequested IncludeSelectedElements(bool include = true)
    {
        SelectedElementsRequested = include;
        return this;
    }

    public ModelViewInformationRequested IncludeViewState(bool include = true)
    {
        ViewStateRequested = include;
        return this;
    }

    public ModelViewInformationRequested IncludeViewComments(bool include = true)
    {
        ViewCommentsRequested = include;
        return this;
    }

    public ModelViewInformationRequested IncludeManualLocation(Point3D manualLocation)
    {
        ManualLocation = manualLocation;
        return this;
    }
}
