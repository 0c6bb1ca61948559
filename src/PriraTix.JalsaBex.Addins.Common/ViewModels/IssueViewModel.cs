/*
 * Wraps one issue for the add-in's issue list. It exposes the issue's title, restriction flag,
 * clash pinpoints, viewpoints, a display color and attribute labels, and it tracks selection,
 * visibility and clash display with change notifications. The constructor builds a view model for
 * each viewpoint of the issue and passes that collection to a viewer view model, whose current
 * item is what CurrentViewpoint returns. Color, labels and the filtered issue view all come from
 * the shared parent view model passed in. Only the select and deselect commands are wired here;
 * the other command properties are assigned from outside.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.Properties;
using PriraTix.JalsaBex.Addins.Common.ViewModels.Extensions;
using PriraTix.JalsaBex.Addins.Common.WcfCompatibility;
using PriraTix.JalsaBex.Common.SharedTypes.Issues;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using PriraTix.ComponentModel.Annotations.Extensions;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using JalsaBex.Common.WebAPI.Models.Model.v2.Common;
using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels
{
    public class IssueViewModel : ViewModel
    {
        private IssueWcfCompatibility issue;
        private bool isClashSpheresShown;
        private bool isSelected;
        /// <summary>
        /// Parent view model that supplies project settings, the lookup lists used for colors, and
        /// the ViewIssues collection view that IsVisible refreshes.
        /// </summary>
        private readonly JalsaBexViewModel jalsaBexViewModel;
        /// <summary>
        /// These four labels are filled once by SetLabels in the constructor. A null value makes
        /// the matching label property fall back to its resource text.
        /// </summary>
        private string statusAttributeLabel;
        private string typeAttributeLabel;
        private string priorityAttributeLabel;
        private string assignedToAttributeLabel;
        /// <summary>
        /// Issues start visible, so the first HideIssue is a real change and triggers a refresh of
        /// the issue view.
        /// </summary>
        private bool isVisible = true;

        public IssueViewModel(int projectId, IssueWcfCompatibility originalIssue, JalsaBexViewModel jalsaBexViewModel)
        {
            this.jalsaBexViewModel = jalsaBexViewModel;
            Issue = originalIssue;
            ProjectId = projectId;
            DeselectCommand = new RelayCommand(DeselectIssue);
            SelectCommand = new RelayCommand(SelectIssue);

            Viewpoints = [];
            // Each viewpoint gets its own view model bound to originalIssue, in the same order as
            // originalIssue.Viewpoints.
            Viewpoints.AddRange(originalIssue.Viewpoints.Select(vp => new ViewpointViewModel(vp.Viewpoint, originalIssue)));
            // The viewer shares this issue's SelectCommand, so invoking it from the viewer marks
            // this issue selected.
            ViewpointImagesViewerViewModel = new ViewpointsViewerViewModel(jalsaBexViewModel.AddinReference, Viewpoints)
            {SelectCommand = SelectCommand};

            // Unlike the color lookup, this reads Project and ProjectDetail without null checks,
            // so both must be set when an issue view model is created.
            SetLabels(this.jalsaBexViewModel.Project.ProjectDetail.ProjectSystemAttributeNames);
        }

        public ObservableCollection<ViewpointViewModel> Viewpoints { get; }

        public ViewpointViewModel CurrentViewpoint => ViewpointImagesViewerViewModel?.CurrentViewpoint;

        public ViewpointsViewerViewModel ViewpointImagesViewerViewModel { get; }

        public bool CanAddManualLocation { get; set; }

        //Commands
        public ICommand EditIssueCommand { get; set; }
        public ICommand OpenIssueOnWebCommand { get; set; }
        public ICommand ArchiveIssueCommand { get; set; }
        public ICommand BulkArchiveIssueCommand { get; set; }
        /// <summary>
        /// Resolved on every read: it returns the show command while the clash is hidden and the
        /// hide command while it is shown. IsClashShown raises a change for this property so bound
        /// controls read it again.
        /// </summary>
        public ICommand ToggleClashPinpointCommand =>
            !IsClashShown ? ShowClashPinpointCommand : HideClashPinpointCommand;
        public ICommand DeselectCommand { get; set; }
        public ICommand SelectCommand { get; set; }
        public ICommand DeselectAllIssuesCommand { get; set; }
        public ICommand ShowClashSphereCommand { get; set; }
        public ICommand HideClashSphereCommand { get; set; }
        public ICommand ShowClashPinpointCommand { get; set; }
        public ICommand HideClashPinpointCommand { get; set; }
        public ICommand RestoreViewStateCommand { get; set; }
        public ICommand ViewInModelCommand { get; set; }
        public ICommand IsolateElementsCommand { get; set; }
        public ICommand AddManualLocationToIssueCommand { get; internal set; }
        public ICommand AppendActiveViewpointToIssueCommand { get; internal set; }
        public ICommand UpdateActiveViewpointCommand { get; internal set; }

        //Properties
        public bool AreClashSpheresAvailable { get; set; }
        public bool IsSaveViewStateAvailable { get; set; }
        public bool IsIsolateElementsAvailable { get; set; }
        public string ViewEditButtonText { get; set; }
        public bool CanEditIssue { get; set; }

        /// <summary>
        /// Computed on each read. No change notification is raised when the issue's attributes or
        /// the project color setting change.
        /// </summary>
        public string Color =>
            GetIssueColor();

        public IssueWcfCompatibility Issue
        {
            get => issue;
            set
            {
                issue = value;
                OnPropertyChanged(nameof(Issue));
            }
        }

        public string Title => Issue.Title;

        public int ProjectId { get; set; }

        /// <summary>
        /// True when at least one viewpoint of the issue carries a pinpoint.
        /// </summary>
        public bool HasClash => issue.Viewpoints.Any(vp => vp.Pinpoint != null);

        public bool IsClashShown
        {
            get => isClashSpheresShown;
            set
            {
                // Notifications are raised only on an actual change.
                if (isClashSpheresShown != value)
                {
                    isClashSpheresShown = value;
                    OnPropertyChanged(nameof(IsClashShown));
                    OnPropertyChanged(nameof(ToggleClashPinpointCommand));
                }
            }
        }

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public bool IsVisible
        {
            get => isVisible;
            set
            {
                // Captured before the assignment. When the value is unchanged, the notification
                // still fires but the costly collection view refresh is skipped.
                var requeryCollectionView = isVisible != value;

                isVisible = value;
                OnPropertyChanged(nameof(IsVisible));

                if (requeryCollectionView)
                {
                    // Refreshing re-runs the parent view's filter so the issue is hidden from or
                    // restored to the list.
                    jalsaBexViewModel.ViewIssues.Refresh();
                }
            }
        }

        public bool IsRestricted => issue.IsRestricted;

        public bool HasNoViewpointsWithCameraInfo => !Viewpoints.Any(vp => vp.HasCameraInformation);

        /// <summary>
        /// Produces one Clash for each viewpoint that has a pinpoint, built from that pinpoint and
        /// its viewpoint. A new list is returned on every call.
        /// </summary>
        public List<Clash> GetAllAvailableClashes()
        {
            return issue.Viewpoints.Where(vp => vp.Pinpoint != null).Select(vp => vp.Pinpoint.ToWcfClash(vp.Viewpoint)).ToList();
        }

        public string StatusAttributeLabel => statusAttributeLabel ?? Resources.IssueListGrid_Label_Status;

        public string TypeAttributeLabel => typeAttributeLabel ?? Resources.IssueListGrid_Label_Type;

        public string PriorityAttributeLabel => priorityAttributeLabel ?? Resources.IssueListGrid_Label_Priority;

        public string AssignedToAttributeLabel => assignedToAttributeLabel ?? Resources.IssueListGrid_Label_AssignedTo;

        public IssueSummary IssueSummary { get; set; }

        public void AddAndSelectViewpoint(ViewpointViewModel viewpointVm)
        {
            // The converted viewpoint is added to the issue data on the calling thread. The bound
            // collection is changed on the UI thread, as bound collections require.
            var viewpointWithPinpoint = viewpointVm.Viewpoint.ToIssueViewpointWithPinpoint();
            issue.Viewpoints.Add(viewpointWithPinpoint);
            OnUIThread(() =>
                {
                    Viewpoints.Add(viewpointVm);
                    // Moving to the last item makes the new viewpoint current, so CurrentViewpoint
                    // returns it.
                    ViewpointImagesViewerViewModel.ViewpointsView.MoveCurrentToLast();
                });
        }

        public void SelectViewpoint(ViewpointViewModel viewpointVm)
        {
            // A viewpoint not in this issue is ignored and the current viewpoint stays as it was.
            if (Viewpoints.Contains(viewpointVm))
            {
                ViewpointImagesViewerViewModel.ViewpointsView.MoveCurrentTo(viewpointVm);
            }
        }

        public void SelectIssue()
        {
            IsSelected = true;
        }

        public void DeselectIssue()
        {
            IsSelected = false;
        }

        public void HideIssue()
        {
            IsVisible = false;
        }

        public void ShowIssue()
        {
            IsVisible = true;
        }

        /// <summary>
        /// Calls Show or Hide only when the state would actually change, which avoids redundant
        /// IsVisible notifications.
        /// </summary>
        public void ToggleIssueVisibility(bool show)
        {
            if (show)
            {
                if (IsVisible == false)
                {
                    ShowIssue();
                }
            }
            else
            {
                if (IsVisible)
                {
                    HideIssue();
                }
            }
        }

        private string GetIssueColor()
        {
            // When no attribute color is found, the description text of ColorCodeType.Default is
            // used.
            return GetColorByAttribute() ?? ColorCodeType.Default.GetDescriptionAttribute();
        }

        /// <summary>
        /// Gets the issue color based on the  project "default color attribute" property.
        /// </summary>
        /// <returns>The w3c color name or html color code if color is available, otherwise <see cref="null"/> will be returned.</returns>
        private string GetColorByAttribute()
        {
            // A null anywhere in this chain yields null, which reaches the default case and
            // returns null.
            var defaultColorType = jalsaBexViewModel.Project?.ProjectDetail?.ProjectSettings?.DefaultColorAttributeProperty;

            switch (defaultColorType)
            {
                case ColorAttributePropertyType.Priority:
                    return GetColorFromPriority();
                case ColorAttributePropertyType.Phase:
                    return GetColorFromPhase();
                case ColorAttributePropertyType.Status:
                    return GetColorFromStatus();
                case ColorAttributePropertyType.Type:
                    return GetColorFromType();
                case ColorAttributePropertyType.Zone:
                    return GetColorFromZone();
                case ColorAttributePropertyType.Custom:
                    return GetColorFromCustomAttribute();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns null if the issue has no priority, no project priority matches, or the match has
        /// an empty color. For example, PriorityId 5 matching a priority whose Color is "" returns
        /// null, so the default color is used. The phase, status, type and zone helpers below
        /// follow the same pattern.
        /// </summary>
        private string GetColorFromPriority()
        {
            if (issue.PriorityId == null)
            {
                return null;
            }

            var issuePriority = jalsaBexViewModel.ProjectPriorities.FirstOrDefault(i => i.Id == issue.PriorityId.Value);

            return string.IsNullOrEmpty(issuePriority?.Color)
                ? null
                : issuePriority.Color;
        }

        private string GetColorFromPhase()
        {
            if (issue.ProjectPhaseId == null)
            {
                return null;
            }

            var issuePhase = jalsaBexViewModel.ProjectPhases.FirstOrDefault(i => i.Id == issue.ProjectPhaseId.Value);

            return string.IsNullOrEmpty(issuePhase?.Color)
                ? null
                : issuePhase.Color;
        }

        private string GetColorFromStatus()
        {
            if (issue.StatusId == null)
            {
                return null;
            }

            // Statuses are looked up in AllProjectStatuses rather than a list of the project's
            // current statuses.
            var issueStatus = jalsaBexViewModel.AllProjectStatuses.FirstOrDefault(i => i.Id == issue.StatusId.Value);

            return string.IsNullOrEmpty(issueStatus?.Color)
                ? null
                : issueStatus.Color;
        }

        private string GetColorFromType()
        {
            if (issue.TypeId == null)
            {
                return null;
            }

            var issueType = jalsaBexViewModel.ProjectTypes.FirstOrDefault(i => i.Id == issue.TypeId.Value);

            return string.IsNullOrEmpty(issueType?.Color)
                ? null
                : issueType.Color;
        }

        private string GetColorFromZone()
        {
            if (issue.ProjectZoneId == null)
            {
                return null;
            }

            var issueZone = jalsaBexViewModel.ProjectZones.FirstOrDefault(i => i.Id == issue.ProjectZoneId.Value);

            return string.IsNullOrEmpty(issueZone?.Color)
                ? null
                : issueZone.Color;
        }

        private string GetColorFromCustomAttribute()
        {
            // Custom coloring relies on a second setting that names which issue project attribute
            // supplies the color.
            var colorAttributeId = jalsaBexViewModel.Project?.ProjectDetail?.ProjectSettings?.DefaultColorCustomAttributeId;

            if (colorAttributeId == null)
            {
                return null;
            }

            // Matches by attribute Id in the issue's own attribute list. The color comes from the
            // value selected for that attribute.
            var issueProjAttr = issue.IssueProjectAttributes.FirstOrDefault(x => x.Id == colorAttributeId.Value);

            return string.IsNullOrEmpty(issueProjAttr?.IssueProjectAttributeValue?.Color)
                ? null
                : issueProjAttr.IssueProjectAttributeValue.Color;
        }

        /// <summary>
        /// Each GetLabel result is stored as is. A null result leaves the resource default label in
        /// effect.
        /// </summary>
        private void SetLabels(IList<ProjectSystemAttributeName> projectSystemAttributeNames)
        {
            statusAttributeLabel = projectSystemAttributeNames.GetLabel(PriraTix.JalsaBex.Common.SharedTypes.Projects.ProjectSystemAttributeType.Status);
            typeAttributeLabel = projectSystemAttributeNames.GetLabel(PriraTix.JalsaBex.Common.SharedTypes.Projects.ProjectSystemAttributeType.Type);
            priorityAttributeLabel = projectSystemAttributeNames.GetLabel(PriraTix.JalsaBex.Common.SharedTypes.Projects.ProjectSystemAttributeType.Priority);
            assignedToAttributeLabel = projectSystemAttributeNames.GetLabel(PriraTix.JalsaBex.Common.SharedTypes.Projects.ProjectSystemAttributeType.AssignedTo);
        }
    }
}
