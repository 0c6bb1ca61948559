/*
 * Starts creating a new issue from a point the user picks in the model. The button queues an
 * operation on the external event handler, which subscribes to the picker's Point3DPicked event
 * and starts picking in NewIssue mode. When the event arrives, the handler unsubscribes and
 * captures a viewpoint with snapshot and camera data. It then opens the issue-information window
 * with a view model chosen by whether a point was picked. The API client, context factory and
 * add-in reference are held only to build the manual-creation view model.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PriraTix.JalsaBex.Addins.Common;
using PriraTix.JalsaBex.Addins.Common.Commands;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Properties;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Addins.Common.Views;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Commands;

public class CreateManualIssueApplicationCommand : RevitApplicationCommand
{
	private readonly IJalsaBexApiClient apiClient;

	private readonly IApiContextFactory apiContextFactory;

	private readonly AddinReferenceBase addinReference;

	private readonly IWindowManager windowManager;

	private readonly IUserPointPickerService userPointPickerService;

	public CreateManualIssueApplicationCommand(UIApplication uiApplication, IJalsaBexApiClient apiClient, IApiContextFactory apiContextFactory, AddinReferenceBase addinReference, JalsaBexViewModel mainWindowViewModel, ExternalEventHandler externalEventHandler, IWindowManager windowManager, IUserPointPickerService userPointPickerService)
		: base(uiApplication, mainWindowViewModel, externalEventHandler, PriraTix.JalsaBex.Addins.Common.Properties.Resources.CreateManualClash)
	{
		base.Command = new RelayCommand(delegate
		{
			CreateManualIssue();
		}, delegate
		{
			return RevitModelInformationProvider.CanCreateViewpointFromActiveViewForLocalize;
		});
		this.apiClient = apiClient;
		this.apiContextFactory = apiContextFactory;
		this.addinReference = addinReference;
		this.windowManager = windowManager;
		this.userPointPickerService = userPointPickerService;
	}

	private void CreateManualIssue(UIApplication uiapp)
	{
		// The handler is attached before StartPicking so it is in place when the picker raises the
		// event.
		userPointPickerService.Point3DPicked += UserPointPicker_Point3DPicked;
		userPointPickerService.StartPicking(PickingMode.NewIssue);
	}

	private void CreateManualIssue()
	{
		ExternalEventHandler.EnqueueOperation(CreateManualIssue);
	}

	private void UserPointPicker_Point3DPicked(object? sender, PickedPointEventArgs eventArgs)
	{
		// Each run subscribes anew, so unsubscribing here keeps a later picking session from
		// invoking this handler twice.
		userPointPickerService.Point3DPicked -= UserPointPicker_Point3DPicked;
		ModelViewInformationRequested modelViewInformationRequested = new ModelViewInformationRequested().IncludeSnapshotAndCameraInformation(include: true);
		ViewpointViewModel viewpointVm = RevitModelInformationProvider.BuildViewpointFromActiveView(modelViewInformationRequested);
		IssueInformationViewModel issueManualViewModel;
		// A null point means no location was picked, so the issue is built from the active view
		// alone. Otherwise the point is handed to a new manual-creation view model.
		if (eventArgs.Picked3DPoint == null)
		{
			issueManualViewModel = ApplicationCommand.ResolveService<IssueFromActualViewViewModel>();
			((IssueFromActualViewViewModel)issueManualViewModel).AddNewViewpoint(viewpointVm);
		}
		else
		{
			issueManualViewModel = new IssueFromManualCreationViewModel(apiClient, apiContextFactory, addinReference, ViewModel, eventArgs.Picked3DPoint);
			((IssueFromManualCreationViewModel)issueManualViewModel).AddNewViewpoint(viewpointVm);
		}
		windowManager.ShowModalWindow<IssueInformationWindow>(issueManualViewModel);
	}
}
