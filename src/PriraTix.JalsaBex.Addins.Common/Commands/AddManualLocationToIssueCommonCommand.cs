/*
 * Adds a viewpoint that carries a user-picked pinpoint location to an issue. Execute captures the
 * active view with its snapshot, camera, selected elements, optional view state and the manual
 * location, then posts it to the API under the issue's context. Once the server returns the
 * created viewpoint, the pending local data is committed and the viewpoint is added to the issue
 * and selected. The optional show operation then displays the new location. A 404 is reported as
 * the issue being unavailable; any other failure is reported as unexpected.
 */
using System;
using PriraTix.JalsaBex.Addins.Common.Exceptions;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.Properties;

namespace PriraTix.JalsaBex.Addins.Common.Commands
{
  public class AddManualLocationToIssueCommonCommand : CommandBase<AddPinpointLocationRequest>
  {
    private readonly ShowNewManualLocationBase showNewManualLocationOperation;
    private readonly IJalsaBexApiClient apiClient;
    private readonly ICurrentUserProvider currentUserProvider;
    private readonly IModelInformationProvider modelInformationProvider;
    private readonly IApiContextFactory apiContextFactory;
    private readonly IDialogService dialogService;

    public AddManualLocationToIssueCommonCommand(
      JalsaBexViewModel viewModel, 
      ShowNewManualLocationBase showNewManualLocationOperation,
      IJalsaBexApiClient apiClient,
      ICurrentUserProvider currentUserProvider,
      IModelInformationProvider modelInformationProvider,
      IApiContextFactory apiContextFactory,
      IDialogService dialogService)
      : base(viewModel)
    {
      this.showNewManualLocationOperation = showNewManualLocationOperation;
      this.apiClient = apiClient;
      this.currentUserProvider = currentUserProvider;
      this.modelInformationProvider = modelInformationProvider;
      this.apiContextFactory = apiContextFactory;
      this.dialogService = dialogService;
    }

    /// <summary>
    /// Enabled only while the view model's model information provider can build a viewpoint from
    /// the active view; the request argument is not inspected.
    /// </summary>
    protected override bool CanExecute(AddPinpointLocationRequest addPinpointLocationRequest)
    {
      return ViewModel.ModelInformationProvider.CanCreateViewpointFromActiveView;
    }
    
    protected override async void Execute(AddPinpointLocationRequest addPinpointLocationRequest)
    {
      try
      {
        // The scope from BeginExecuteCommand is disposed when this block exits, including when an
        // exception propagates, so it ends before either catch shows a dialog.
        using (ViewModel.BeginExecuteCommand(Resources.BusyIndicator_AddingViewpoint))
        {
          // When the user has no stored view-state preference (null), view state is included by
          // default.
          var modelRequest = new ModelViewInformationRequested()
            .IncludeSnapshotAndCameraInformation()
            .IncludeSelectedElements()
            .IncludeViewState(currentUserProvider.CurrentUser.UserAddinSettings.IncludeViewpointViewState ?? true)
            .IncludeManualLocation(addPinpointLocationRequest.PinpointLocation);

          var issueViewModel = addPinpointLocationRequest.IssueViewModel;
          var viewpointToCreate = modelInformationProvider.BuildViewpointFromActiveView(modelRequest);
          // If the provider returns no viewpoint, nothing is sent and the command ends without any
          // message.
          if (viewpointToCreate != null)
          {
            var viewpointCreationDto = new ViewpointCreationDto
            {
              Viewpoint = viewpointToCreate.PendingUpdateData.ToViewpointInput(),
              ViewpointSnapshot = viewpointToCreate.PendingUpdateData.SnapshotBytes
            };
            var createdViewpoint = await apiClient.CreateViewpoint(apiContextFactory.CreateIssueContext(issueViewModel.Issue.Id), viewpointCreationDto);

            // Committed only after CreateViewpoint completes, so a failed upload leaves the
            // pending local data unapplied.
            viewpointToCreate.ApplyChanges();
            issueViewModel.AddAndSelectViewpoint(new ViewpointViewModel(createdViewpoint, issueViewModel.Issue, issueViewModel.IssueSummary));

            // When no show operation was supplied, the viewpoint is still added but no location is
            // displayed.
            showNewManualLocationOperation?.Show(new ManualLocation(issueViewModel, createdViewpoint, issueViewModel.IssueSummary));
          }
        }
      }
      catch (ApiException ex) when (ex.Response.StatusCode == System.Net.HttpStatusCode.NotFound)
      {
        dialogService.DisplayUnhandledException(
          Properties.Resources.IssueNotAvailable, 
          ex);
      }
      catch (Exception ex)
      {
        dialogService.DisplayUnhandledException(
          Properties.Resources.Error_Unexpected, 
          ex);
      }
    }
  }
}
