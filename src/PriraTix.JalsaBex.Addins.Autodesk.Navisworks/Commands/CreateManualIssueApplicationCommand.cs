/*
 * Creates an issue from a point the user picks in the model. Running the command clears any
 * earlier pick, subscribes to the picker and starts picking in issue-creation mode. When a point
 * arrives, the handler unsubscribes, stores the point in pickedPoint3D and builds the issue. That
 * step captures a viewpoint with snapshot and camera data and opens the issue information window
 * modally. It uses a manual-creation view model tied to the picked point when one is stored, and
 * otherwise a view model resolved from the container.
 */
using System.Threading;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.ViewModels;
using PriraTix.JalsaBex.Addins.Common;
using PriraTix.JalsaBex.Addins.Common.Commands;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Properties;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Addins.Common.Views;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using Unity;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Commands;

public class CreateManualIssueApplicationCommand : NavisworksApplicationCommand
{
    private readonly IJalsaBexApiClient apiClient;
    private readonly IApiContextFactory apiContextFactory;
    private readonly AddinReferenceBase addinReference;
    private readonly IUserPointPickerService userPointPicker;
    /// <summary>
    /// Written only by the pick handler and reset to null at the start of each pick; null selects
    /// the actual-view branch when the issue is built.
    /// </summary>
    private Point3D pickedPoint3D;

    public CreateManualIssueApplicationCommand(IJalsaBexApiClient apiClient, IApiContextFactory apiContextFactory, AddinReferenceBase addinReference, JalsaBexViewModel viewModel, OperationQueueManager operationQueueManager, IUserPointPickerService userPointPicker)
        : base(viewModel, operationQueueManager, Common.Properties.Resources.CreateManualClash)
    {
        Command = new RelayCommand(CreateManualIssueByUserPick, CanCreateManualIssueByUserPickFromActiveView);

        this.apiClient = apiClient;
        this.apiContextFactory = apiContextFactory;
        this.addinReference = addinReference;
        this.userPointPicker = userPointPicker;
    }

    private bool CanCreateManualIssueByUserPickFromActiveView(object obj)
    {
        return NavisworksModelInformationProvider.CanCreateViewpointFromActiveView;
    }

    private void CreateManualIssueByUserPick()
    {
        StartPicking();
    }

    private void CreateManualIssueFromActiveView()
    {
        // Off the UI thread the method re-enqueues itself and returns, so the viewpoint and dialog
        // are built only on the UI thread, reading pickedPoint3D at that later time.
        if (!UiDispatcher.CheckAccess())
        {
            ThreadPool.QueueUserWorkItem(a =>
            {
                OperationQueueManager.EnqueueOperation(CreateManualIssueFromActiveView);
            });

            return;
        }

        var modelViewInformationRequested = new ModelViewInformationRequested()
            .IncludeSnapshotAndCameraInformation();

        var viewpointViewModel = NavisworksModelInformationProvider.BuildViewpointFromActiveView(modelViewInformationRequested);

        IssueInformationViewModel issueViewModel;
        if (pickedPoint3D != null)
        {
            issueViewModel = new IssueFromManualCreationViewModel(apiClient, apiContextFactory, addinReference, ViewModel, pickedPoint3D);
            ((IssueFromManualCreationViewModel)issueViewModel).AddNewViewpoint(viewpointViewModel);
        }
        else
        {
            issueViewModel = ResolveService<IssueFromActualViewViewModel>();
            ((IssueFromActualViewViewModel)issueViewModel).AddNewViewpoint(viewpointViewModel);
        }

        IocContainer.Instance.Resolve<IWindowManager>().ShowModalWindow<IssueInformationWindow>(issueViewModel);
    }

    private void StartPicking()
    {
        pickedPoint3D = null;

        // Removing before adding keeps exactly one subscription even if the command runs twice
        // before a point is picked, so a single pick cannot open two issue windows.
        userPointPicker.Point3DPicked -= UserPointPicker_Point3DPicked;
        userPointPicker.Point3DPicked += UserPointPicker_Point3DPicked;
        userPointPicker.StartPicking(PickingMode.CreateIssue);
    }

    private void UserPointPicker_Point3DPicked(object sender, PickedPointEventArgs point)
    {
        // Unsubscribing on the first pick means each StartPicking yields at most one issue.
        userPointPicker.Point3DPicked -= UserPointPicker_Point3DPicked;
        pickedPoint3D = point.Picked3DPoint;

        CreateManualIssueFromActiveView();
    }
}
