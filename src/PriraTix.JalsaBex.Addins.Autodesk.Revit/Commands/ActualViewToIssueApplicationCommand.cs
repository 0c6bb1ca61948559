/*
 * Adds a command that opens the issue-information window seeded with a viewpoint captured from the
 * active Revit view. The parameterless entry point rejects a perspective 3D view with a message
 * box. Otherwise it queues the UIApplication overload on the external event handler. When that
 * overload runs, it builds a viewpoint with snapshot and camera data, adds it to a resolved issue
 * view model and shows the window modally.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Addins.Common.Commands;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Properties;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.Views;
using PriraTix.JalsaBex.Addins.Common.Models;
using Unity;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Commands;

public class ActualViewToIssueApplicationCommand : RevitApplicationCommand
{
	public ActualViewToIssueApplicationCommand(UIApplication uiApplication, JalsaBexViewModel mainWindowViewModel, ExternalEventHandler externalEventHandler)
		: base(uiApplication, mainWindowViewModel, externalEventHandler, PriraTix.JalsaBex.Addins.Common.Properties.Resources.IssueFromActiveViewText)
	{
		base.Command = new RelayCommand(delegate
		{
			CreateIssueFromActiveView();
		}, delegate
		{
			// The button is enabled only while the model information provider reports that a
			// viewpoint can be built from the active view.
			return RevitModelInformationProvider.CanCreateViewpointFromActiveView;
		});
	}

	private void CreateIssueFromActiveView(UIApplication uiApp)
	{
		IssueFromActualViewViewModel issueFromActualViewViewModel = ApplicationCommand.ResolveService<IssueFromActualViewViewModel>();
		ModelViewInformationRequested modelViewInformationRequested = new ModelViewInformationRequested().IncludeSnapshotAndCameraInformation(include: true);
		ViewpointViewModel viewpointVm = RevitModelInformationProvider.BuildViewpointFromActiveView(modelViewInformationRequested);
		issueFromActualViewViewModel.IssueHeaderViewModel.Viewpoints.Add(viewpointVm);
		IUnityContainer instance = IocContainer.Instance;
		instance.Resolve<IWindowManager>().ShowModalWindow<IssueInformationWindow>(issueFromActualViewViewModel);
	}

	private void CreateIssueFromActiveView()
	{
		UIDocument activeUIDocument = base.UiApplication.ActiveUIDocument;
		// The cast to View3D runs only after the ViewType test succeeds, so other view types never
		// reach it.
		if (activeUIDocument.ActiveView.ViewType == ViewType.ThreeD && ((View3D)activeUIDocument.ActiveView).IsPerspective)
		{
			System.Windows.MessageBox.Show(Resources.Error_NotAllowedWithPerspectiveViewOpened, Resources.OperationNotAvailable, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
		}
		else
		{
			// The overload taking a UIApplication is passed as a method group, and the handler
			// invokes it later with the application instance.
			ExternalEventHandler.EnqueueOperation(CreateIssueFromActiveView);
		}
	}
}
