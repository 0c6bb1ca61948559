/*
 * Tracks which clash and viewpoint pinpoint overlays one issue should show. It keeps two
 * dictionaries that map viewpoint ids to overlay ids built from the overlay type, the issue id and
 * the viewpoint id. It exposes them as read-only views and keeps the issue view model's
 * IsClashShown in step when clash entries are filled or cleared. It also owns two Navisworks
 * colors made from the issue's HTML color. They are disposed when the issue view model is replaced
 * and when this object is disposed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;

using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Addins.Common.WcfCompatibility;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;

using Color = Autodesk.Navisworks.Api.Color;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Overlays;

sealed class IssueOverlayViewModel : IDisposable
{
    /// <summary>
    /// Keys are issue viewpoint ids. Dictionary.Add throws if a key is already present, so adding
    /// the same id twice fails.
    /// </summary>
    private readonly Dictionary<int, String> clashOverlayIds = new Dictionary<int, string>();
    private readonly Dictionary<int, String> viewpointOverlayIds = new Dictionary<int, string>();

    public IssueViewModel IssueViewModel { get; private set; }

    public Int32 IssueId => ((Issue)IssueViewModel.Issue).Id;
    public Int32 IssueNumber => ((Issue)IssueViewModel.Issue).Number;
    /// <summary>
    /// These wrap the private dictionaries, so readers see every later change without getting write
    /// access.
    /// </summary>
    public ReadOnlyDictionary<Int32, String> ClashOverlayIds { get; private set; }
    public ReadOnlyDictionary<Int32, String> ViewpointOverlayIds { get; private set; }

    /// <summary>
    /// True when at least one clash or viewpoint overlay is currently recorded.
    /// </summary>
    public Boolean MustBeDraw => ClashOverlayIds.Any() || ViewpointOverlayIds.Any();

    public String Tooltip => PinpointOverlay.BuildToolTipText(IssueNumber, IssueViewModel.Title);

    public Color ClashOverlayColor { get; private set; }
    public Color ViewpointOverlayColor { get; private set; }

    public
        IssueOverlayViewModel(IssueViewModel issueViewModel)
    {
        IssueViewModel = issueViewModel;
        ClashOverlayIds = new ReadOnlyDictionary<int, string>(clashOverlayIds);
        ViewpointOverlayIds = new ReadOnlyDictionary<int, string>(viewpointOverlayIds);

        // Two separate color instances are made from the same HTML color because each is disposed
        // on its own.
        ViewpointOverlayColor = NavisworksHelpers.GetNavisworksColor(ColorTranslator.FromHtml(IssueViewModel.Color));
        ClashOverlayColor = NavisworksHelpers.GetNavisworksColor(ColorTranslator.FromHtml(IssueViewModel.Color));
    }

    public void RemoveDeletedViewpointIds()
    {
        // Keeps only ids still matched by a viewpoint of the current issue view model. ToArray
        // takes a copy of the keys first, because removing entries while enumerating the live key
        // collection would throw.
        foreach (var deletedViewpointId in viewpointOverlayIds.Keys
                     .Where(id => IssueViewModel.Viewpoints
                         .All(vp => vp.ViewpointId != id))
                     .ToArray())
        {
            viewpointOverlayIds.Remove(deletedViewpointId);
        }
    }

    public void RemoveDeletedClashIds()
    {
        // Clash entries are keyed by IssueViewpointId, so they are checked against viewpoint ids
        // too.
        foreach (var deletedViewpointId in clashOverlayIds.Keys
                     .Where(id => IssueViewModel.Viewpoints
                         .All(vp => vp.ViewpointId != id))
                     .ToArray())
        {
            clashOverlayIds.Remove(deletedViewpointId);
        }
    }

    public void ShowAllClashes()
    {
        // Rebuilds the set from scratch. Two clashes sharing one IssueViewpointId would make Add
        // throw.
        clashOverlayIds.Clear();
        var viewpointIds = IssueViewModel.GetAllAvailableClashes()
            .Select(clash => clash.IssueViewpointId);
        foreach (var viewpointId in viewpointIds)
        {
            clashOverlayIds.Add(viewpointId, CreateClashOverlayId(viewpointId));
        }

        UpdateIsClashShown();
    }

    public void HideAllClashes()
    {
        clashOverlayIds.Clear();
        UpdateIsClashShown();
    }

    public void ShowAllViewpoints()
    {
        // Only viewpoints with a full X, Y and Z camera position and a viewpoint id get a
        // pinpoint.
        bool IsViewpointValid(ViewpointViewModel viewpointVm)
        {
            return viewpointVm.Viewpoint.CameraInformation.Position != null
                   && !viewpointVm.Viewpoint.CameraInformation.Position.IsEmpty
                   && viewpointVm.Viewpoint.CameraInformation.Position.X.HasValue
                   && viewpointVm.Viewpoint.CameraInformation.Position.Y.HasValue
                   && viewpointVm.Viewpoint.CameraInformation.Position.Z.HasValue
                   && viewpointVm.ViewpointId.HasValue;
        }

        viewpointOverlayIds.Clear();
        var viewpointIds = IssueViewModel.Viewpoints
            .Where(IsViewpointValid)
            .Select(viewpointVm => viewpointVm.ViewpointId);

        foreach (var viewpointId in viewpointIds)
        {
            // GetValueOrDefault never falls back to 0 here, because the filter above has already
            // required ViewpointId to have a value.
            viewpointOverlayIds.Add(viewpointId.GetValueOrDefault(), CreateViewpointOverlayId(viewpointId.GetValueOrDefault()));
        }
    }

    public void HideAllViewpoints()
    {
        viewpointOverlayIds.Clear();
    }

    /// <summary>
    /// The clash entry is added before the viewpoint entry. If the viewpoint Add then throws on a
    /// duplicate, the clash entry stays.
    /// </summary>
    public void ShowNewManualLocation(int viewpointId, bool includeClashOverlay)
    {
        if (includeClashOverlay)
        {
            clashOverlayIds.Add(viewpointId, CreateClashOverlayId(viewpointId));
            UpdateIsClashShown();
        }

        ShowNewViewpoint(viewpointId);
    }

    public void ShowNewViewpoint(int viewpointId)
    {
        viewpointOverlayIds.Add(viewpointId, CreateViewpointOverlayId(viewpointId));
    }

    public Point3D GetClashPosition(int viewpointId)
    {
        // Returns null when no available clash has this viewpoint id.
        return IssueViewModel.GetAllAvailableClashes().FirstOrDefault(c => c.IssueViewpointId == viewpointId)?.Position;
    }

    public Point3D GetViewpointPosition(int viewpointId)
    {
        // Searches the issue's own viewpoints rather than the viewpoint view models. Returns null
        // when no viewpoint id matches.
        return IssueViewModel.Issue.Viewpoints
            .FirstOrDefault(v => v.Viewpoint.Id.HasValue && v.Viewpoint.Id.Value == viewpointId)
            ?.Viewpoint?.CameraInformation.Position;
    }

    private string CreateClashOverlayId(Int32 clashId)
    {
        return PinpointOverlay.BuildUniqueId(OverlayTypes.ClashPinpoint, IssueId, clashId);
    }

    private string CreateViewpointOverlayId(Int32 viewpointId)
    {
        return PinpointOverlay.BuildUniqueId(OverlayTypes.ViewpointPinpoint, IssueId, viewpointId);
    }

    private void UpdateIsClashShown()
    {
        IssueViewModel.IsClashShown = ClashOverlayIds.Any();
    }

    public void Reset()
    {
        clashOverlayIds.Clear();
        viewpointOverlayIds.Clear();
        UpdateIsClashShown();
    }

    /// <summary>
    /// Recorded overlay ids are kept; only the view model and colors change. The old colors are
    /// disposed before being replaced, and IsClashShown is then set on the new view model.
    /// </summary>
    public void ReplaceIssueViewModel(IssueViewModel issueViewModel)
    {
        IssueViewModel = issueViewModel;
        ClashOverlayColor.Dispose();
        ViewpointOverlayColor.Dispose();
        ViewpointOverlayColor = NavisworksHelpers.GetNavisworksColor(ColorTranslator.FromHtml(IssueViewModel.Color));
        ClashOverlayColor = NavisworksHelpers.GetNavisworksColor(ColorTranslator.FromHtml(IssueViewModel.Color));
        UpdateIsClashShown();
    }

    public void Dispose()
    {
        ClashOverlayColor?.Dispose();
        ViewpointOverlayColor?.Dispose();
    }
}
