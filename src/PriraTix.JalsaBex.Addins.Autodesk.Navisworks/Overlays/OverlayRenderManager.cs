/*
 * Keeps a single, shared set of pinpoint overlays for issue viewpoints and clashes in the active
 * Navisworks view, and lets the user hover, pick and section with them. Init wires the manager to
 * the view model, the session, user settings and the overlay-visibility service, then binds.
 * Render only asks the view for a delayed overlay redraw. RenderOverlays does the actual work: it
 * rebuilds the depth-ordered pin list from the issues to draw, reusing pins cached by their string
 * id, and then draws each pin that passes ShouldBeDrawn, with the tooltip drawn last. Selected
 * pins filter the issue list and can become a padded section box. Sectioning changes are deferred
 * through Sectioning.UpdateNeededDuringRender until the next draw. Most members dereference the
 * view model or the visibility service, so Init must run first.
 */
using Point3D = Autodesk.Navisworks.Api.Point3D;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.DocumentParts;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Frames;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Utils;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Addins.Common.Views.Controls;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using Unity;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Overlays
{
    /// <summary>
    /// Only one instance exists: the constructor is private and callers reach the object through
    /// Instance.
    /// </summary>
    public sealed class OverlayRenderManager
    {
        /// <summary>
        /// Lazy&lt;T&gt; with its default thread-safety mode builds the instance once, on the first
        /// read of Instance, and the constructor's ResetState runs at that point.
        /// </summary>
        private readonly static Lazy<OverlayRenderManager> Lazy = new Lazy<OverlayRenderManager>(() => new OverlayRenderManager());

        private TooltipOverlay toolTipOverlay;
        /// <summary>
        /// Cache of pins keyed by the string Value of each overlay id pair, shared by clash and
        /// viewpoint pins. It survives across render passes, so pins are recoloured and
        /// repositioned rather than rebuilt. Logout empties it, a settings change drops its clash
        /// entries, and AllItemsLoaded drops pins whose issue left the list.
        /// </summary>
        private Dictionary<string, PinpointOverlay> pinpointsFromIssuesDictionary;
        /// <summary>
        /// Rebuilt on every render pass and sorted by ascending Depth; both hit-testing and drawing
        /// walk it in that order.
        /// </summary>
        private List<PinpointOverlay> pinpointsFromIssues;
        /// <summary>
        /// Pins committed as the user's selection. While PinpointsSelected is true, every other pin
        /// is hidden.
        /// </summary>
        private List<PinpointOverlay> selectedPinpoints;
        private JalsaBexViewModel jalsaBexViewModel;
        private bool pinpointsSelected;

        public static OverlayRenderManager Instance => Lazy.Value;

        /// <summary>
        /// Stays false until BindPinpointsToIssuesList passes its checks. RenderOverlays keeps
        /// retrying the bind until then, and any exception while rendering sets it back to false.
        /// </summary>
        private bool PinpointsAreBindToIssuesList { get; set; }

        private IIssueOverlayVisibility IssueOverlayVisibility { get; set; }

        /// <summary>
        /// Resolved from the container on every access rather than held in a field.
        /// </summary>
        private IFrameOverlayRenderer FrameOverlayRenderer => IocContainer.Instance.Resolve<IFrameOverlayRenderer>();

        private SectioningViewModel Sectioning { get; set; }

        /// <summary>
        /// The padded box last applied from a selection. CreateClipBoxOnPinpointsSelection compares
        /// against it to toggle the box off.
        /// </summary>
        private BoundingBox3D SelectionBoundingBox { get; set; }

        /// <summary>
        /// Union of the positions of pins that fall inside RenderingBoundaryBoundingBox. Within
        /// this class it is only grown by ExtendPinpointsBoundingBox and emptied by ResetState. A
        /// pin whose position lies outside it is not drawn or hit-tested.
        /// </summary>
        public BoundingBox3D PinpointsBoundingBox { get; set; }

        /// <summary>
        /// Model bounds widened on every side by the configured distance. Pins outside it never
        /// enlarge PinpointsBoundingBox.
        /// </summary>
        private BoundingBox3D RenderingBoundaryBoundingBox { get; set; }

        /// <summary>
        /// True when no issue has a clash that is hidden. That includes the case where no issue has
        /// a clash at all, or the list is empty.
        /// </summary>
        public bool AreClashesToggled => jalsaBexViewModel.Issues.FirstOrDefault(x => x.HasClash && !x.IsClashShown) == null;

        public bool AreViewpointsToggled => IssueOverlayVisibility.AreViewpointsVisible;

        public bool EnablePinpoint { get; set; }

        public PinpointOverlay PinpointUnderMouse { get; set; }

        private bool FilteringIssuesOnSectioning { get; set; }

        private bool KeepSectioningWhenFilteringIssues { get; set; }

        private bool FilteringIssuesOnSelectedPinpoints { get; set; }

        /// <summary>
        /// Setting this does nothing before Init has supplied the view model. Otherwise it toggles
        /// frame filtering and, on false, clears the selected pins before refiltering. That order
        /// lets UpdateIssuesFiltering see the now-empty selection. Finally it mirrors the flag onto
        /// the view model.
        /// </summary>
        private bool PinpointsSelected
        {
            get { return pinpointsSelected; }
            set
            {
                if (jalsaBexViewModel == null)
                {
                    return;
                }
                pinpointsSelected = value;
                FrameOverlayRenderer.ToggleFilteringOnSelectedPinpoints(pinpointsSelected);
                if (!pinpointsSelected)
                {
                    ResetSelectedPinpoints();
                }
                UpdateIssuesFiltering();
                jalsaBexViewModel.SelectingPinpoints = pinpointsSelected;
            }
        }

        /// <summary>
        /// Padding in metres added on every side of a selection clip box. It is converted to
        /// document units with the document's scale factor.
        /// </summary>
        private double SectionBoxOffsetInMeters { get; set; }

        /// <summary>
        /// Default padding around the model bounds for the rendering boundary. A positive app
        /// setting overrides it.
        /// </summary>
        private double MaximumPinpointDistanceFromModelBoundaryInMeters { get; set; }

        private OverlayRenderManager()
        {
            ResetState();
        }

        /// <summary>
        /// Replaces the collections with new ones and restores default flags and boxes.
        /// selectedPinpoints is recreated before PinpointsSelected is assigned, because the setter
        /// may read it. On a reset after Init the setter runs in full, since the view model field
        /// is kept.
        /// </summary>
        private void ResetState()
        {
            pinpointsFromIssuesDictionary = new Dictionary<string, PinpointOverlay>();
            pinpointsFromIssues = new List<PinpointOverlay>();
            selectedPinpoints = new List<PinpointOverlay>();
            toolTipOverlay = new TooltipOverlay();
            PinpointsAreBindToIssuesList = false;
            PinpointsSelected = false;
            SectionBoxOffsetInMeters = 1;
            MaximumPinpointDistanceFromModelBoundaryInMeters = 1500;
            PinpointsBoundingBox = BoundingBox3D.Empty;
            RenderingBoundaryBoundingBox = BoundingBox3D.Empty;
            SelectionBoundingBox = BoundingBox3D.Empty;
            Sectioning = new SectioningViewModel();
            FilteringIssuesOnSectioning = false;
            FilteringIssuesOnSelectedPinpoints = true;
            KeepSectioningWhenFilteringIssues = false;
        }

        /// <summary>
        /// Stores the flag and view model, then subscribes to logout, view-model property and
        /// settings changes, and overlay-visibility updates. It finishes by trying the first bind,
        /// which succeeds only when a current user is already present.
        /// </summary>
        public void Init(bool enablePinpoint, JalsaBexViewModel viewModel)
        {
            EnablePinpoint = enablePinpoint;
            jalsaBexViewModel = viewModel;
            IocContainer.Instance.Resolve<ISessionManager>().LoggedOut += SessionManager_LoggedOut;
            this.jalsaBexViewModel.PropertyChanged += JalsaBexViewModel_PropertyChanged;
            this.jalsaBexViewModel.UserApplicationSettingsChanged += JalsaBexViewModel_UserApplicationSettingsChanged;
            IssueOverlayVisibility = IocContainer.Instance.Resolve<IIssueOverlayVisibility>();
            IssueOverlayVisibility.OverlaysUpdated += IssueOverlayVisibility_OverlaysUpdated;
            BindPinpointsToIssuesList();
        }

        /// <summary>
        /// Any change in what the visibility service wants shown triggers a redraw request.
        /// </summary>
        private void IssueOverlayVisibility_OverlaysUpdated(object sender, EventArgs e)
        {
            Render();
        }

        /// <summary>
        /// Logging out disposes every cached pin and clears the selection and the current list.
        /// </summary>
        private void SessionManager_LoggedOut(object sender, EventArgs e)
        {
            ResetAndDisposePinpoints();
        }

        /// <summary>
        /// Nothing is drawn here: the active view is only asked for a delayed overlay redraw, and
        /// the drawing happens in RenderOverlays.
        /// </summary>
        public void Render()
        {
            global::Autodesk.Navisworks.Api.Application.ActiveDocument.ActiveView.RequestDelayedRedraw(ViewRedrawRequests.OverlayRender);
        }

        /// <summary>
        /// Gated by ShouldRender, it binds lazily and then draws only when BuildPinpointsFromIssues
        /// produced at least one pin. Any exception resets the whole singleton state, including the
        /// caches and flags, so the next pass rebinds from scratch.
        /// </summary>
        public void RenderOverlays(Graphics graphics, View view)
        {
            try
            {
                if (!ShouldRender())
                {
                    return;
                }
                if (!PinpointsAreBindToIssuesList)
                {
                    BindPinpointsToIssuesList();
                }
                if (!PinpointsAreBindToIssuesList)
                {
                    return;
                }
                if (BuildPinpointsFromIssues(view))
                {
                    DrawAllOverlays(graphics);
                }
            }
            catch (Exception)
            {
                Instance.ResetState();
                PinpointsAreBindToIssuesList = false;
            }
        }

        /// <summary>
        /// Clears the list, then adds each issue's viewpoint pins followed by its clash pins and
        /// links partners. It returns false when there are no issues or no pins. OrderBy is stable:
        /// depths 5, 2, 2 become 2, 2, 5, with the two 2s kept in insertion order. Drawing in this
        /// order means later pins paint over earlier ones.
        /// </summary>
        private bool BuildPinpointsFromIssues(View view)
        {
            pinpointsFromIssues.Clear();

            var viewModels = IssueOverlayVisibility.GetIssuesToDraw();
            if (viewModels == null || viewModels.Count == 0)
            {
                return false;
            }

            foreach(var viewModel in viewModels)
            {
                pinpointsFromIssues.AddRange(GetViewpointPinpointsFromIssue(view, viewModel));
                pinpointsFromIssues.AddRange(GetClashPinpointsFromIssue(view, viewModel));
            }

            AssociateClashWithViewpoint();

            if (pinpointsFromIssues.Count == 0)
            {
                return false;
            }

            pinpointsFromIssues = pinpointsFromIssues.OrderBy(x=> x.Depth).ToList();

            return true;
        }

        /// <summary>
        /// Compares every pair, so the work grows with the square of the pin count. Each pin takes
        /// as partner the last other pin in list order that shares its ViewpointId. For example,
        /// clash pin A and viewpoint pin B both with ViewpointId 7 end up pointing at each other.
        /// UpdatePickedPinpoints uses this link to select both together.
        /// </summary>
        private void AssociateClashWithViewpoint()
        {
            foreach (var pinpoint1 in pinpointsFromIssues)
            {
                foreach (var pinpoint2 in pinpointsFromIssues)
                {
                    if(pinpoint1.UniqueId != pinpoint2.UniqueId &&
                        pinpoint1.ViewpointId == pinpoint2.ViewpointId)
                    {
                        pinpoint1.AssociatedPinpoint = pinpoint2;
                    }
                }
            }
        }

        /// <summary>
        /// RemoveDeletedClashIds runs first so stale ids are not drawn. A cached pin gets the
        /// issue's current clash colour and tooltip, and a new one is created and cached. Either
        /// way it is positioned from GetClashPosition(Key) and may grow PinpointsBoundingBox.
        /// CreateSelectedPinpointsFromIssue calls this with a null view.
        /// </summary>
        private IEnumerable<PinpointOverlay> GetClashPinpointsFromIssue(View view, IssueOverlayViewModel viewModel)
        {
            var pinpoints = new List<PinpointOverlay>();
            viewModel.RemoveDeletedClashIds();
            foreach (var clashPin in viewModel.ClashOverlayIds)
            {
                PinpointOverlay pin;
                if (pinpointsFromIssuesDictionary.ContainsKey(clashPin.Value))
                {
                    pin = pinpointsFromIssuesDictionary[clashPin.Value];
                    pin.SetFillColor(viewModel.ClashOverlayColor);
                    pin.ToolTipText = viewModel.Tooltip;
                }
                else
                {
                    pin = CreateClashOverlay(clashPin, viewModel);
                    pinpointsFromIssuesDictionary.Add(clashPin.Value, pin);
                }
                pin.SetPosition(view, viewModel.GetClashPosition(clashPin.Key));
                pinpoints.Add(pin);
                ExtendPinpointsBoundingBox(pin);
            }
            return pinpoints;
        }

        /// <summary>
        /// Same flow as the clash variant, except that tooltip and viewpoint colour are assigned to
        /// new and cached pins alike, and the position comes from GetViewpointPosition(Key).
        /// </summary>
        private IEnumerable<PinpointOverlay> GetViewpointPinpointsFromIssue(View view, IssueOverlayViewModel viewModel)
        {
            var pinpoints = new List<PinpointOverlay>();
            viewModel.RemoveDeletedViewpointIds();
            foreach (var viewpointPoint in viewModel.ViewpointOverlayIds)
            {
                PinpointOverlay pin;
                if (pinpointsFromIssuesDictionary.ContainsKey(viewpointPoint.Value))
                {
                    pin = pinpointsFromIssuesDictionary[viewpointPoint.Value];
                }
                else
                {
                    pin = CreateViewpointOverlay(viewpointPoint, viewModel);
                    pinpointsFromIssuesDictionary.Add(viewpointPoint.Value, pin);
                }
                pin.ToolTipText = viewModel.Tooltip;
                pin.SetFillColor(viewModel.ViewpointOverlayColor);
                pin.SetPosition(view, viewModel.GetViewpointPosition(viewpointPoint.Key));
                pinpoints.Add(pin);
                ExtendPinpointsBoundingBox(pin);
            }
            return pinpoints;
        }

        private PinpointOverlay CreateClashOverlay(KeyValuePair<int, string> visiblePinpoint, IssueOverlayViewModel viewModel)
        {
            return CreatePinpointOverlay(visiblePinpoint, viewModel, OverlayTypes.Clash);
        }
        private PinpointOverlay CreateViewpointOverlay(KeyValuePair<int, string> visiblePinpoint, IssueOverlayViewModel viewModel)
        {
            return CreatePinpointOverlay(visiblePinpoint, viewModel, OverlayTypes.Viewpoint);
        }

        /// <summary>
        /// The overlay type picks the clash or viewpoint colour. The pair's Value becomes the pin's
        /// unique id and its Key the last constructor argument.
        /// </summary>
        private PinpointOverlay CreatePinpointOverlay(KeyValuePair<int, string> visiblePinpoint, IssueOverlayViewModel viewModel, OverlayTypes type)
        {
            return new PinpointOverlay(visiblePinpoint.Value, viewModel.IssueId, viewModel.IssueNumber,
                viewModel.Tooltip, type == OverlayTypes.Clash ? viewModel.ClashOverlayColor : viewModel.ViewpointOverlayColor, type, visiblePinpoint.Key);
        }

        /// <summary>
        /// Acts as a toggle, and only while a selection exists. The box spans the selected clash
        /// pins plus SectionBoxOffsetInMeters. With a scale factor of 1, a single selected clash at
        /// (1,1,1) gives the box (0,0,0)-(2,2,2). Calling again with the same selection yields an
        /// equal box, which clears the clip box. When sectioning is off, the remembered box is
        /// forgotten first, so the call always applies a new box.
        /// </summary>
        public void CreateClipBoxOnPinpointsSelection()
        {
            if (!PinpointsSelected)
            {
                return;
            }

            var boundingBox = ComputeSelectedClashPinpointsBoundingBox();
            if (boundingBox == BoundingBox3D.Empty)
            {
                return;
            }

            if (!Sectioning.Enabled)
            {
                SelectionBoundingBox = BoundingBox3D.Empty;
            }

            boundingBox = ApplyOffsetToBoundingBox(boundingBox);
            if (!SelectionBoundingBox.IsEmpty && SelectionBoundingBox == boundingBox)
            {
                ClearClipBox();
                SelectionBoundingBox = BoundingBox3D.Empty;
            }
            else
            {
                Sectioning.RestoreBox(global::Autodesk.Navisworks.Api.Application.ActiveDocument, global::Autodesk.Navisworks.Api.Application.ActiveDocument.CurrentViewpoint.Value, boundingBox);
                SelectionBoundingBox = boundingBox;
            }
            Sectioning.UpdateNeededDuringRender = true;
        }

        /// <summary>
        /// Only clash pins in the list built on the last pass count, and only if a selected clash
        /// pin has the same UniqueId. A position already inside the box is skipped, and each pin is
        /// added at most once thanks to the break statements.
        /// </summary>
        private BoundingBox3D ComputeSelectedClashPinpointsBoundingBox()
        {
            var boundingBox = BoundingBox3D.Empty;
            foreach (var pinpoint in pinpointsFromIssues)
            {
                if (!pinpoint.IsClash)
                {
                    continue;
                }

                foreach (var selectedPinpoint in selectedPinpoints)
                {
                    if (!selectedPinpoint.IsClash || selectedPinpoint.UniqueId != pinpoint.UniqueId)
                    {
                        continue;
                    }
                    if (boundingBox.Contains(pinpoint.Position3D))
                    {
                        break;
                    }
                    boundingBox = boundingBox.Extend(pinpoint.Position3D);
                    break;
                }
            }
            return boundingBox;
        }

        /// <summary>
        /// Pushes the max corner out by the offset on each axis, then the min corner. With a factor
        /// of 1, (0,0,0)-(4,2,1) becomes (-1,-1,-1)-(5,3,2). A zero offset leaves the box
        /// unchanged, because both points are already contained. The two temporary Point3D objects
        /// are disposed because the type is IDisposable in the Navisworks API.
        /// </summary>
        private BoundingBox3D ApplyOffsetToBoundingBox(BoundingBox3D boundingBox)
        {
            var docUnitScale = NavisworksHelpers.GetDocUnitScaleFactor(global::Autodesk.Navisworks.Api.Application.ActiveDocument);
            double boxOffset = SectionBoxOffsetInMeters * docUnitScale;
            var boxPointePositive = new Point3D(boundingBox.Max.X + boxOffset, boundingBox.Max.Y + boxOffset, boundingBox.Max.Z + boxOffset);
            if (!boundingBox.Contains(boxPointePositive))
            {
                boundingBox = boundingBox.Extend(boxPointePositive);
            }
            var boxPointeNegative = new Point3D(boundingBox.Min.X - boxOffset, boundingBox.Min.Y - boxOffset, boundingBox.Min.Z - boxOffset);
            if (!boundingBox.Contains(boxPointeNegative))
            {
                boundingBox = boundingBox.Extend(boxPointeNegative);
            }
            boxPointePositive.Dispose();
            boxPointeNegative.Dispose();
            return boundingBox;
        }

        /// <summary>
        /// Clears the section box on the current viewpoint and flags a sectioning refresh for the
        /// next draw.
        /// </summary>
        private void ClearClipBox()
        {
            Sectioning.ClearBox(global::Autodesk.Navisworks.Api.Application.ActiveDocument, global::Autodesk.Navisworks.Api.Application.ActiveDocument.CurrentViewpoint.Value);
            Sectioning.UpdateNeededDuringRender = true;
        }

        /// <summary>
        /// Showing all clashes cancels any pin selection first, inside ToggleClashesFromIssuesList,
        /// and then refilters the issue list.
        /// </summary>
        public void ShowAllClashPinpoints()
        {
            ShowAllClashesFromIssuesList();
            UpdateIssuesFiltering();
        }

        public void HideAllClashPinpoints()
        {
            HideAllClashesFromIssuesList();
            UpdateIssuesFiltering();
        }

        /// <summary>
        /// Unlike the clash variants, sectioning is recomputed immediately here instead of only
        /// being flagged.
        /// </summary>
        public void ShowAllViewpointPinpoints()
        {
            RestoreViewpointsFromJalsaBexViewModel();
            UpdateSectioningWithPreviousState();
        }

        public void HideAllViewpointPinpoints()
        {
            IssueOverlayVisibility.HideAllViewpoints();
        }

        /// <summary>
        /// The flag makes the next DrawAllOverlays recompute sectioning against the newly shown
        /// clash pins.
        /// </summary>
        public void ShowClashPinpoint(IssueViewModel issueViewModel)
        {
            Sectioning.UpdateNeededDuringRender = true;
            IssueOverlayVisibility.ShowIssueClashes(issueViewModel.Issue.Id);
        }

        /// <summary>
        /// Shows the clashes for every issue in the list, then requests one sectioning refresh and
        /// one refilter for the whole batch.
        /// </summary>
        public void ShowClashPinpoints(List<IssueViewModel> issueViewModels)
        {
            foreach(var issueViewModel in issueViewModels)
            {
                IssueOverlayVisibility.ShowIssueClashes(issueViewModel.Issue.Id);
            }
            Sectioning.UpdateNeededDuringRender = true;
            UpdateIssuesFiltering();
        }

        public void HideClashPinpoint(IssueViewModel issueViewModel)
        {
            IssueOverlayVisibility.HideIssueClashes(issueViewModel.Issue.Id);
            Sectioning.UpdateNeededDuringRender = true;
            UpdateIssuesFiltering();
        }

        /// <summary>
        /// Drops the old selection without clearing the PinpointsSelected flag. If selection mode
        /// is still on, the clicked issue's pins become the new selection.
        /// </summary>
        private void ExecuteViewInModelFromIssue(IssueViewModel issueViewModel)
        {
            ResetSelectedPinpoints();
            if (PinpointsSelected)
            {
                CreateSelectedPinpointsFromIssue(issueViewModel);
            }
            Sectioning.UpdateNeededDuringRender = true;
            Render();
        }

        /// <summary>
        /// Reuses the cache path with a null view, so pins are fetched or created, and may also
        /// grow PinpointsBoundingBox. If the issue is not among those to draw, nothing is added,
        /// since the caller has already emptied the list.
        /// </summary>
        private void CreateSelectedPinpointsFromIssue(IssueViewModel issueViewModel)
        {
            var viewModel = IssueOverlayVisibility.GetIssuesToDraw().FirstOrDefault(i => i.IssueId == issueViewModel.Issue.Id);
            if (viewModel != null)
            {
                selectedPinpoints.AddRange(GetClashPinpointsFromIssue(null, viewModel));
                selectedPinpoints.AddRange(GetViewpointPinpointsFromIssue(null, viewModel));
            }
            foreach (var selectedPinpoint in selectedPinpoints)
            {
                selectedPinpoint.IsSelected = true;
            }
            UpdateIssuesFiltering();
            Render();
        }

        /// <summary>
        /// Turning the flag off already clears the selection and refilters. ResetPinpoints then
        /// refilters again and requests a redraw.
        /// </summary>
        public void CancelFromVoidClicked()
        {
            if (PinpointsSelected)
            {
                PinpointsSelected = false;
                ResetPinpoints();
            }
            Sectioning.UpdateNeededDuringRender = true;
        }

        /// <summary>
        /// Does nothing when the list is empty. Otherwise each pin's draw state goes back to
        /// default before the list is emptied.
        /// </summary>
        private void ResetSelectedPinpoints()
        {
            if (!ArePinpointsSelected())
            {
                return;
            }
            foreach (var selectedPinpoint in selectedPinpoints)
            {
                selectedPinpoint.ResetDrawStateToDefault();
            }
            selectedPinpoints.Clear();
        }

        /// <summary>
        /// Handles only the first visible issue whose id matches the hovered pin. The first of its
        /// viewpoints with the pin's ViewpointId is selected, if one exists, before the
        /// view-in-model command runs. The selection is then rebuilt around that issue.
        /// </summary>
        public void ViewInModelFromClickedPinpoint()
        {
            if (PinpointUnderMouse == null)
            {
                return;
            }
            Sectioning.UpdateNeededDuringRender = true;
            foreach (IssueViewModel issueViewModel in (jalsaBexViewModel.Issues))
            {
                if (!issueViewModel.IsVisible || issueViewModel.Issue.Id != PinpointUnderMouse.IssueId)
                {
                    continue;
                }
                foreach (var viewpointViewModel in issueViewModel.Viewpoints)
                {
                    if (viewpointViewModel.ViewpointId == PinpointUnderMouse.ViewpointId)
                    {
                        issueViewModel.SelectViewpoint(viewpointViewModel);
                        break;
                    }
                }
                jalsaBexViewModel.ViewInModelCommand.Execute(issueViewModel);
                ExecuteViewInModelFromIssue(issueViewModel);
                break;
            }
        }

        /// <summary>
        /// Hit-tests only drawable pins, and only while the add-in pane is visible. Pins are tried
        /// in depth order and the first hit wins. A hit needs a distance above 0 and at most
        /// OverallRadius: with a radius of 10, a distance of 6 hits and 12 misses. A redraw is
        /// requested only on a hit. A miss just clears PinpointUnderMouse.
        /// </summary>
        public void SetPinpointUnderMouse(int xMousePosition, int yMousePosition)
        {
            if (!CanProcessMouseInputs())
            {
                return;
            }
            PinpointUnderMouse = null;
            foreach (var pinpoint in pinpointsFromIssues)
            {
                if (!ShouldBeDrawn(pinpoint))
                {
                    continue;
                }
                var distance = pinpoint.DistanceFromMouseInScreenCoordinates(xMousePosition, yMousePosition);
                if (distance > 0 && distance <= pinpoint.OverallRadius)
                {
                    pinpoint.IsUnderMouse = true;
                    PinpointUnderMouse = pinpoint;
                    break;
                }
            }
            if (PinpointUnderMouse != null)
            {
                Render();
            }
        }

        /// <summary>
        /// Clears the selection, refilters issues and requests a redraw, in that order.
        /// </summary>
        private void ResetPinpoints()
        {
            ResetSelectedPinpoints();
            UpdateIssuesFiltering();
            Render();
        }

        /// <summary>
        /// Needs pinpoints enabled, Init's view model and a logged-in user. Each success subscribes
        /// to document transactions so sectioning follows model edits. The rendering boundary is
        /// computed here, before any pin is built, because ExtendPinpointsBoundingBox tests against
        /// it.
        /// </summary>
        private void BindPinpointsToIssuesList()
        {
            if (!EnablePinpoint || jalsaBexViewModel == null || jalsaBexViewModel.CurrentUser == null)
            {
                return;
            }

            global::Autodesk.Navisworks.Api.Application.ActiveDocument.TransactionEnded += ActiveDocument_TransactionEnded;

            PinpointsAreBindToIssuesList = true;
            FilteringIssuesOnSectioning = UserSettingsFilterIssueListOnSectioning();
            FrameOverlayRenderer.ToggleFilteringOnSectioning(Sectioning.Enabled && FilteringIssuesOnSectioning);
            UpdateSectioningWithPreviousState();
            UpdateRenderingBoundary();
            Render();
        }

        /// <summary>
        /// Toggles IsSelected on the hovered pin and copies the result to its associated pin. This
        /// only marks pins: ApplySelectedPinpointsFromPicking commits them. A true result means the
        /// click was handled.
        /// </summary>
        public bool UpdatePickedPinpoints()
        {
            if (!CanProcessMouseInputs() || PinpointUnderMouse == null)
            {
                return false;
            }
            PinpointUnderMouse.IsSelected = !PinpointUnderMouse.IsSelected;
            if (PinpointUnderMouse.AssociatedPinpoint != null)
            {
                PinpointUnderMouse.AssociatedPinpoint.IsSelected = PinpointUnderMouse.IsSelected;
            }
            Render();
            return true;
        }

        /// <summary>
        /// Syncs selectedPinpoints with the IsSelected flags of the current pins, without
        /// duplicates. Assigning through the PinpointsSelected setter then refilters issues and
        /// updates the frame renderer.
        /// </summary>
        public void ApplySelectedPinpointsFromPicking()
        {
            foreach (var pinpoint in pinpointsFromIssues)
            {
                if (pinpoint.IsSelected)
                {
                    if (!selectedPinpoints.Contains(pinpoint))
                    {
                        selectedPinpoints.Add(pinpoint);
                    }
                }
                else if (selectedPinpoints.Contains(pinpoint))
                {
                    selectedPinpoints.Remove(pinpoint);
                }
            }
            PinpointsSelected = ArePinpointsSelected();
        }

        #region Private methods

        /// <summary>
        /// A pin is hidden if it cannot be drawn, lies outside PinpointsBoundingBox, is outside an
        /// active section, or is unselected while a selection exists.
        /// </summary>
        private bool ShouldBeDrawn(PinpointOverlay pinpoint)
        {
            if (!pinpoint.CanBeDrawn ||
                !PinpointsBoundingBox.Contains(pinpoint.Position3D) ||
                (Sectioning.Enabled && !pinpoint.IsInsideSectioningZone)||
                (PinpointsSelected && !pinpoint.IsSelected))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The deferred sectioning work runs first, so it sees the pins built in this pass before
        /// they are tested and drawn. Hover flags are cleared on every drawable pin, and only the
        /// first match is highlighted. The tooltip is drawn after all pins so it sits on top.
        /// </summary>
        private void DrawAllOverlays(Graphics graphics)
        {
            if (Sectioning.UpdateNeededDuringRender)
            {
                UpdateSectioningWithPreviousState();
                Sectioning.UpdateNeededDuringRender = false;
            }

            bool pinpointAlreadySelectUnderTheMouse = false;
            foreach (var pinpoint in pinpointsFromIssues)
            {
                if (!ShouldBeDrawn(pinpoint))
                {
                    continue;
                }
                pinpoint.IsUnderMouse = false;
                if (PinpointUnderMouse != null && !pinpointAlreadySelectUnderTheMouse && IsUnderMouse(pinpoint))
                {
                    pinpoint.IsUnderMouse = true;
                    pinpointAlreadySelectUnderTheMouse = true;
                }
                pinpoint.DrawOnView(graphics);
            }
            toolTipOverlay.DrawOverPinpointOnView(graphics, PinpointUnderMouse);
        }

        /// <summary>
        /// Matches by the same screen position, the same Number, and a shared issue or viewpoint,
        /// rather than by object identity. The pin must also be inside the view.
        /// </summary>
        private bool IsUnderMouse(PinpointOverlay pinpoint)
        {
            if (PinpointUnderMouse != null && pinpoint.IsInsideTheView &&
                PinpointUnderMouse.Position2D == pinpoint.Position2D && PinpointUnderMouse.Number == pinpoint.Number &&
                (PinpointUnderMouse.IssueId == pinpoint.IssueId || PinpointUnderMouse.ViewpointId == pinpoint.ViewpointId))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Changes visibility only when clashes are shown as pinpoints. An issue starts visible.
        /// Under sectioning filtering, an issue with shown clashes stays visible only if it has no
        /// camera viewpoints or the section contains it. When clash pins are selected, it must also
        /// own a selected pin. Issue counts are refreshed in every case.
        /// </summary>
        private void UpdateIssuesFiltering()
        {
            var clashPinpointsAreSelected = AreClashPinpointsSelected();
            foreach (var issueVm in jalsaBexViewModel.Issues)
            {
                bool filterIssue = true;
                if (UserSettingsShowClashesAsPinpoints())
                {
                    if (FilteringIssuesOnSectioning && Sectioning.Enabled && issueVm.HasClash && issueVm.IsClashShown)
                    {
                        filterIssue = issueVm.HasNoViewpointsWithCameraInfo || Sectioning.ContainIssue(issueVm.Issue.Id);
                    }

                    if (clashPinpointsAreSelected)
                    {
                        filterIssue = filterIssue && selectedPinpoints.Any(o => o.IssueId == issueVm.Issue.Id);
                    }
                    issueVm.ToggleIssueVisibility(filterIssue);
                }
            }
            jalsaBexViewModel.UpdateIssueCountFromVisibility();
        }

        /// <summary>
        /// Mouse input is processed only while the add-in pane reports itself visible.
        /// </summary>
        private bool CanProcessMouseInputs()
        {
            return JalsaBexToolbarPlugin.JalsaBexPaneVisible();
        }

        /// <summary>
        /// Every finished document transaction re-runs sectioning, allowing a previous state to be
        /// restored.
        /// </summary>
        private void ActiveDocument_TransactionEnded(object sender, System.EventArgs eventArgs)
        {
            UpdateSectioningWithPreviousState();
        }

        public void UpdateSectioningWithoutPreviousState()
        {
            UpdateSectioning(false);
        }

        private void UpdateSectioningWithPreviousState()
        {
            UpdateSectioning(restorePreviousSectioningStateIfNeeded: true);
        }

        public void RestoreSectioningInCurrentView()
        {
            Sectioning.RestoreFromMode(global::Autodesk.Navisworks.Api.Application.ActiveDocument);
        }

        /// <summary>
        /// UpdateState decides, from the document and the keep-sectioning setting, whether
        /// sectioning applies to the pins. If it does, Update runs against them; otherwise their
        /// sectioning state is reset. The issue list is refiltered only when sectioning filtering
        /// is on. The frame renderer is always told the combined state.
        /// </summary>
        private void UpdateSectioning(bool restorePreviousSectioningStateIfNeeded)
        {
            if (Sectioning.UpdateState(global::Autodesk.Navisworks.Api.Application.ActiveDocument, KeepSectioningWhenFilteringIssues))
            {
                Sectioning.Update(restorePreviousSectioningStateIfNeeded, global::Autodesk.Navisworks.Api.Application.ActiveDocument, global::Autodesk.Navisworks.Api.Application.ActiveDocument.CurrentViewpoint.Value, pinpointsFromIssues);
            }
            else
            {
                Sectioning.ResetPinpoints(pinpointsFromIssues);
            }
            if (FilteringIssuesOnSectioning)
            {
                UpdateIssuesFiltering();
            }
            FrameOverlayRenderer.ToggleFilteringOnSectioning(Sectioning.Enabled && FilteringIssuesOnSectioning);
        }

        private void JalsaBexViewModel_UserApplicationSettingsChanged(object sender, EventArgs e)
        {
            ForceRecreatePinpoints();
        }

        /// <summary>
        /// Each case reads only the named setting or event. AllItemsLoaded prunes cached pins for
        /// issues that were removed.
        /// </summary>
        private void JalsaBexViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "FilterIssueListOnSectioning":
                    FilteringIssuesOnSectioning = UserSettingsFilterIssueListOnSectioning();
                    FrameOverlayRenderer.ToggleFilteringOnSectioning(Sectioning.Enabled && FilteringIssuesOnSectioning);
                    UpdateIssuesFiltering();
                    Render();
                    break;
                case "AllItemsLoaded":
                    UpdatePinpointsFromIssues();
                    break;
                case "KeepSectioningWhenFilteringIssues":
                    KeepSectioningWhenFilteringIssues = UserSettingsKeepSectioningWhenFilteringIssues();
                    Render();
                    break;
            }
        }

        /// <summary>
        /// Only clash pins are dropped from the cache, so the next build recreates them under the
        /// new settings. Viewpoint pins are kept. The boundary is recomputed and sectioning is
        /// flagged.
        /// </summary>
        private void ForceRecreatePinpoints()
        {
            ResetAndDisposeClashPinpoints();
            Sectioning.UpdateNeededDuringRender = true;
            UpdateRenderingBoundary();
            Render();
        }

        /// <summary>
        /// Removal works from a copied list, so the dictionary is never changed while its values
        /// are being enumerated.
        /// </summary>
        private void ResetAndDisposeClashPinpoints()
        {
            foreach(var pinpoint in pinpointsFromIssuesDictionary.Values.Where(p => p.IsClash).ToList())
            {
                pinpoint.Dispose();
                pinpointsFromIssuesDictionary.Remove(pinpoint.UniqueId);
            }
        }

        /// <summary>
        /// Clears the selection first, then disposes every cached pin and empties both the cache
        /// and the current list.
        /// </summary>
        private void ResetAndDisposePinpoints()
        {
            ResetSelectedPinpoints();
            foreach (var keyValuePair in pinpointsFromIssuesDictionary)
            {
                keyValuePair.Value.Dispose();
            }
            pinpointsFromIssuesDictionary.Clear();
            pinpointsFromIssues.Clear();
        }

        /// <summary>
        /// Disposes and removes cached pins whose IssueId no longer matches any issue in the view
        /// model. The removal again works from a copied list.
        /// </summary>
        private void UpdatePinpointsFromIssues()
        {
            ResetSelectedPinpoints();
            foreach (var keyValuePair in pinpointsFromIssuesDictionary.Where(kvp => !jalsaBexViewModel.Issues.Any(i => i.Issue.Id == kvp.Value.IssueId)).ToList())
            {
                keyValuePair.Value.Dispose();
                pinpointsFromIssuesDictionary.Remove(keyValuePair.Key);
            }
            Sectioning.UpdateNeededDuringRender = true;
            UpdateIssuesFiltering();
            UpdateRenderingBoundary();
            Render();
        }

        /// <summary>
        /// Reads without null checks, so it needs a current user with settings. The two readers
        /// below treat a missing user or missing settings as false.
        /// </summary>
        private bool UserSettingsShowClashesAsPinpoints()
        {
            return jalsaBexViewModel.CurrentUser.UserAddinSettings.ShowClashSpheresAsBillboardsInsteadOfSpheres;
        }

        private bool UserSettingsFilterIssueListOnSectioning()
        {
            return jalsaBexViewModel.CurrentUser?.UserAddinSettings?.FilterIssueListOnSectioning == true;
        }

        private bool UserSettingsKeepSectioningWhenFilteringIssues()
        {
            return jalsaBexViewModel.CurrentUser?.UserAddinSettings?.KeepSectioningWhenFilteringIssues == true;
        }

        private void ShowAllClashesFromIssuesList()
        {
            ToggleClashesFromIssuesList(true);
        }

        private void HideAllClashesFromIssuesList()
        {
            ToggleClashesFromIssuesList(false);
        }

        /// <summary>
        /// Always cancels the selection first. Only when clashes are drawn as pinpoints are the
        /// clash spheres hidden and the pins shown or hidden. A redraw is requested in either case.
        /// </summary>
        private void ToggleClashesFromIssuesList(bool show)
        {
            CancelFromVoidClicked();
            if (UserSettingsShowClashesAsPinpoints())
            {
                jalsaBexViewModel?.HideAllClashSpheresCommand.Execute(null);
                if (show)
                {
                    IssueOverlayVisibility.ShowAllClashes();
                }
                else
                {
                    IssueOverlayVisibility.HideAllClashes();
                }
                Sectioning.UpdateNeededDuringRender = true;
            }
            Render();
        }

        /// <summary>
        /// False when the list is null or empty.
        /// </summary>
        private bool ArePinpointsSelected()
        {
            return selectedPinpoints?.Count > 0;
        }

        /// <summary>
        /// True only if at least one selected pin is a clash that still has IsSelected set.
        /// </summary>
        public bool AreClashPinpointsSelected()
        {
            return selectedPinpoints?.Any(o => o.IsClash && o.IsSelected) == true;
        }

        private void RestoreViewpointsFromJalsaBexViewModel()
        {
            IssueOverlayVisibility.ShowAllViewpoints();
            Sectioning.UpdateNeededDuringRender = true;
        }

        /// <summary>
        /// Shows viewpoint pins for each listed issue and flags a single sectioning refresh for the
        /// next draw.
        /// </summary>
        public void ShowViewpointPinpoints(List<IssueViewModel> issueViewModels)
        {
            foreach (var issueViewModel in issueViewModels)
            {
                IssueOverlayVisibility.ShowIssueViewpoints(issueViewModel.Issue.Id);
            }
            Sectioning.UpdateNeededDuringRender = true;
        }

        /// <summary>
        /// Grows the box only with positions inside the rendering boundary. With model bounds
        /// 0..100, a factor of 1 and the default 1500, the boundary is -1500..1600, so a pin at
        /// 2000 never joins the box and is never drawn.
        /// </summary>
        private void ExtendPinpointsBoundingBox(PinpointOverlay pinpoint)
        {
            if (RenderingBoundaryBoundingBox.Contains(pinpoint.Position3D) &&
                !PinpointsBoundingBox.Contains(pinpoint.Position3D))
            {
                PinpointsBoundingBox = PinpointsBoundingBox.Extend(pinpoint.Position3D);
            }
        }

        /// <summary>
        /// Skipped while ShouldRender is false. The offset defaults to 1500 metres, and a positive
        /// app setting parsed with double.TryParse overrides it. A setting of 200 with a scale
        /// factor of 1000 gives an offset of 200000 document units. If the document returns no
        /// bounding box, the previous boundary stays.
        /// </summary>
        private void UpdateRenderingBoundary()
        {
            if (!ShouldRender())
            {
                return;
            }
            double offset = MaximumPinpointDistanceFromModelBoundaryInMeters * NavisworksHelpers.GetDocUnitScaleFactor(global::Autodesk.Navisworks.Api.Application.ActiveDocument);
            var maxOverlayDistanceSetting = JalsaBexUserControl.JalsaBexConfiguration.AppSettings.Settings["maximumOverlayDistanceFromModelBoundaryInMeters"];
            if (maxOverlayDistanceSetting != null && double.TryParse(maxOverlayDistanceSetting.Value, out var maxOverlayDistance) && maxOverlayDistance > 0) 
            {
                offset = maxOverlayDistance * NavisworksHelpers.GetDocUnitScaleFactor(global::Autodesk.Navisworks.Api.Application.ActiveDocument);
            }

            using (var vectorOffset = new Vector3D(offset, offset, offset))
            {
                var modelBoundaryBox = global::Autodesk.Navisworks.Api.Application.ActiveDocument.GetBoundingBox(false);
                if (modelBoundaryBox != null)
                {
                    RenderingBoundaryBoundingBox = new BoundingBox3D(modelBoundaryBox.Min.Subtract(vectorOffset), modelBoundaryBox.Max.Add(vectorOffset));
                }
            }
        }

        /// <summary>
        /// True only when the active document has models, Init's view model has a current user, and
        /// pinpoints are enabled.
        /// </summary>
        public bool ShouldRender()
        {
            if (global::Autodesk.Navisworks.Api.Application.ActiveDocument.HasAvailableModels())
            {
                var activeProject = jalsaBexViewModel?.CurrentUser;
                if (activeProject != null)
                {
                    return EnablePinpoint;
                }
            }
            return false;
        }

        #endregion
    }
}
