/*
 * Appends a viewpoint of the current model view to an issue. Execute builds the viewpoint
 * asynchronously, with snapshot, camera, selected elements and view state as the user's setting
 * decides. It uploads the viewpoint to the API under the issue's context, then commits the pending
 * local data and adds the returned viewpoint to the issue, selecting it. A 404 is reported as the
 * issue being unavailable, and any other failure as an unexpected error.
 */
using System;
using PriraTix.JalsaBex.Addins.Common.Exceptions;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using System.Net;
using PriraTix.JalsaBex.Addins.Common.Services;

namespace PriraTix.JalsaBex.Addins.Common.Commands
{
  public class AppendActiveViewpointToIssueCommand : IssueCommandBase
  {
    private readonly IJalsaBexApiClient apiClient;
    private readonly ICurrentUserProvider currentUserProvider;
    private readonly IModelInformationProvider modelInformationProvider;
    private readonly IApiContextFactory apiContextFactory;
    private readonly IDialogService dialogService;

    public AppendActiveViewpointToIssueCommand(
      JalsaBexViewModel viewModel,
      IJalsaBexApiClient apiClient,
      ICurrentProjectAndHubContextProvider projectAndHubContextProvider,
      ICurrentUserProvider currentUserProvider,
      IModelInformationProvider modelInformationProvider,
      IApiContextFactory apiContextFactory,
      IDialogService dialogService) :
      base(viewModel)
    {
      this.apiClient = apiClient;
      this.currentUserProvider = currentUserProvider;
      this.modelInformationProvider = modelInformationProvider;
      this.apiContextFactory = apiContextFactory;
      this.dialogService = dialogService;
    }

    /// <summary>
    /// Requires the base issue checks to pass and the view model's provider to be able to build a
    /// viewpoint from the active view.
    /// </summary>
    protected override bool CanExecute(IssueViewModel issueVm)
    {
      return base.CanExecute(issueVm) 
             && ViewModel.ModelInformationProvider.CanCreateViewpointFromActiveView;
    }

    protected override async void Execute(IssueViewModel issueVm)
    {
      try
      {
        using (ViewModel.BeginExecuteCommand(Properties.Resources.BusyIndicator_AddingViewpoint))
        {
          var modelRequest = new ModelViewInformationRequested()
            .IncludeSnapshotAndCameraInformation()
            .IncludeSelectedElements();
          // The user's add-in setting decides whether view state is captured; here the flag is
          // assigned directly rather than through a fluent Include call.
          modelRequest.ViewStateRequested = currentUserProvider.CurrentUser.UserAddinSettings.IncludeViewpointViewState.Value;

          var viewpointToCreate = await modelInformationProvider.BuildViewpointFromActiveViewAsync(modelRequest);
          var viewpointCreationDto = new ViewpointCreationDto
          {
            Viewpoint = viewpointToCreate.PendingUpdateData.ToViewpointInput(),
            ViewpointSnapshot = viewpointToCreate.PendingUpdateData.SnapshotBytes
          };
          // ApplyChanges below runs only when this call completes; if it throws, control jumps to
          // the catches and the local viewpoint data stays pending.
          var createdViewpoint = await apiClient.CreateViewpoint(apiContextFactory.CreateIssueContext(issueVm.Issue.Id), viewpointCreationDto);

          viewpointToCreate.ApplyChanges();
          issueVm.AddAndSelectViewpoint(new ViewpointViewModel(createdViewpoint, issueVm.Issue, issueVm.IssueSummary));
        }
      }
      catch (ApiException ex) when(ex.Response.StatusCode == HttpStatusCode.NotFound)
      {
        dialogService.DisplayUnhandledException(PriraTix.JalsaBex.Addins.Common.Properties.Resources.IssueNotAvailable, ex);
      }
      catch (Exception ex)
      {
        dialogService.DisplayUnhandledException(PriraTix.JalsaBex.Addins.Common.Properties.Resources.Error_Unexpected, ex);
      }
    }
  }
}
