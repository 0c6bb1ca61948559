/*
 * Builds a single new issue from the shared details, the header's title and description, and the
 * first header viewpoint. The host must call AddNewViewpoint before publishing. Publishing
 * refreshes that viewpoint from the active view, then reads its pending update data for both the
 * viewpoint input and the snapshot. Any property change on this view model makes WPF requery its
 * commands.
 */
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Properties;
using PriraTix.JalsaBex.Addins.Common.Services;
using System.Windows.Input;
using WebApi = JalsaBex.Common.WebAPI.Models.Model.v2;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels;

/// <summary>
/// A new issue whose viewpoint is the host's active view: the host adds the viewpoint, publishing refreshes it with
/// the selected elements (and the view state if asked) and creates the issue.
/// </summary>
public class IssueFromActualViewViewModel : IssueInformationViewModel, IWithIssueHeaderViewModel
{
    public IssueFromActualViewViewModel(
        IJalsaBexApiClient apiClient,
        IApiContextFactory apiContextFactory,
        AddinReferenceBase addinReference,
        JalsaBexViewModel jalsaBexViewModel) :
            base(apiClient, apiContextFactory, jalsaBexViewModel, IssueEditMode.Creation)
    {
        IssueHeaderViewModel = new IssueHeaderViewModel(addinReference);
        IssueCommentsViewModel = new IssueCommentsViewModel(jalsaBexViewModel, null, EditMode);
        IssueHeaderViewModel.PropertyChanged += (sender, args) =>
        {
            // The outer IsValid also depends on the header, so a header validity change is raised
            // again here for bindings.
            if (args.PropertyName == nameof(IsValid))
            {
                OnPropertyChanged(nameof(IsValid));
            }
        };
        Source = addinReference.IssueCreationSource;
        // Makes WPF reevaluate the CanExecute of every command after each change, so the publish
        // buttons follow validity.
        PropertyChanged += (sender, args) => { CommandManager.InvalidateRequerySuggested(); };
    }

    public override string WindowTitle => Resources.Title_IssueInformationWindow_CreateFromActualView;

    public IssueCommentsViewModel IssueCommentsViewModel { get; }

    public override bool IsValid => IssueHeaderViewModel.IsValid && base.IsValid;

    public void AddNewViewpoint(ViewpointViewModel viewpointVm)
    {
        IssueHeaderViewModel.Viewpoints.Add(viewpointVm);
    }

    protected override IEnumerable<IssueCreationDto> GetIssuesToPublish(IProgress<ReportProgress> reportProgress)
    {
        var issueSummary = CreateIssueFromIssueDetails();
        // First throws on an empty list, so a viewpoint must have been added before publishing.
        var viewpointVm = IssueHeaderViewModel.Viewpoints.First();
        var modelViewInformation = new ModelViewInformationRequested(reportProgress)
            .IncludeSelectedElements()
            .IncludeViewState(SaveViewState);
        // Fills viewpointVm.PendingUpdateData, which the lines below read; it must run before
        // them.
        JalsaBexViewModel.ModelInformationProvider.UpdateViewpointFromActiveView(modelViewInformation, viewpointVm);
        issueSummary.Title = IssueHeaderViewModel.Title;
        issueSummary.Description = IssueHeaderViewModel.Description;
        issueSummary.Viewpoints = new List<WebApi.ViewpointInput> { viewpointVm.PendingUpdateData.ToViewpointInput() };
        yield return new IssueCreationDto
        {
            IssueSummary = issueSummary,
            ViewpointsSnapshots = new List<byte[]> { viewpointVm.PendingUpdateData.SnapshotBytes }
        };
    }

    /// <summary>
    /// Always one, matching the single issue yielded by GetIssuesToPublish.
    /// </summary>
    protected override int GetIssuesToCreateCount() => 1;
}
