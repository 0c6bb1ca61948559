/*
 * Settable event data for a viewpoint update request; the separate snapshot, camera,
 * hidden-element, selection and view-state members are marked obsolete in favour of
 * ViewpointViewModel.
 */
namespace PriraTix.JalsaBex.Addins.Common;

using System;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using ViewModels;

public class ViewpointUpdateRequestedEventArgs : EventArgs
{
    /// <summary>
    /// Plain flag, false by default, that is set and read outside this class.
    /// </summary>
    public bool Handled { get; set; }

    public bool UpdateViewState { get; set; }

    [Obsolete("Use ViewpointViewModel instead.")]
    public byte[]? Snapshot { get; set; }

    [Obsolete("Use ViewpointViewModel instead.")]
    public CameraInformation? CameraInformation { get; set; }

    [Obsolete("Use ViewpointViewModel instead.")]
    public HiddenElementsInfo? HiddenElementsInfo { get; set; }

    [Obsolete("Use ViewpointViewModel instead.")]
    public IssueViewState? ViewState { get; set; }

    public string? ViewId { get; set; }
    /// <summary>
    /// Optional reporter for progress while the update runs; null when none is supplied.
    /// </summary>
    public IProgress<ReportProgress>? Progress { get; set; }

    [Obsolete("Use ViewpointViewModel instead.")]
    public SelectedElementsInfo? SelectedElementsInfo { get; set; }

    public ViewpointViewModel? ViewpointViewModel { get; set; }
}
