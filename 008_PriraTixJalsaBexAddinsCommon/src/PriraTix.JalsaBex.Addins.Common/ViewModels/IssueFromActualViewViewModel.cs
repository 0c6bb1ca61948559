using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Properties;
using PriraTix.JalsaBex.Addins.Common.Services;
using System.Windows.Input;
using PriraTix.JalsaBex.Addins.Common.Extensions;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels;

/// <summary>
/// A new issue made of the viewpoints a host built from its views (the active view, or views picked in the model).
/// </summary>
public class IssueFromActualViewViewModel : IssueInformationViewModel, IWithIssueHeaderViewModel
{
    public IssueFromActualViewViewModel(
        IJalsaBexApiClient apiClient,
        IApiContextFactory apiContextFactory,
        AddinReferenceBase addinReference,
        JalsaBexViewModel jalsaBexViewModel)
        : base(apiClient, apiContextFactory, jalsaBexViewModel, IssueEditMode.Creation)
    {
        IssueHeaderViewModel = new IssueHeaderViewModel(addinReference);
        IssueCommentsViewModel = new IssueCommentsViewModel(jalsaBexViewModel, null, EditMode);
        IssueHeaderViewModel.PropertyChanged += (sender, args) =>
        {
            if (args.PropertyName == nameof(IsValid))
            {
                OnPropertyChanged(nameof(IsValid));
            }
        };
        Source = addinReference.IssueCreationSource;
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
        var viewpoints = IssueHeaderViewModel.Viewpoints.Where(vp => vp.PendingUpdateData != null).ToList();
        issueSummary.Title = IssueHeaderViewModel.Title;
        issueSummary.Description = IssueHeaderViewModel.Description;
        issueSummary.Viewpoints = viewpoints.Select(vp => vp.PendingUpdateData.ToViewpointInput()).ToList();
        yield return new IssueCreationDto
        {
            IssueSummary = issueSummary,
            ViewpointsSnapshots = viewpoints.Select(vp => vp.PendingUpdateData.SnapshotBytes).ToList()
        };
    }

    protected override int GetIssuesToCreateCount() => 1;
}
