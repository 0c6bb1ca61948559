/*
 * Removes every clash sphere from the model and marks every issue in the main view model as not
 * showing its clash. While a perspective view is active it shows a message box instead. Otherwise
 * it queues the work on the external event handler.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Commands;

public class HideAllClashPinpointsCommand : RevitApplicationCommand
{
	public HideAllClashPinpointsCommand(UIApplication uiApplication, JalsaBexViewModel mainWindowViewModel, ExternalEventHandler externalEventHandler)
		: base(uiApplication, mainWindowViewModel, externalEventHandler)
	{
		base.Command = new RelayCommand(delegate
		{
			InvokeHideAllClashPinpoints();
		}, CanHideAllClashPinpoints);
	}

	private bool CanHideAllClashPinpoints(object obj)
	{
		return IsIssuesListAvailable();
	}

	private void InvokeHideAllClashPinpoints()
	{
		if (RevitHelpers.IsPerspectiveView(base.UiApplication.ActiveUIDocument.ActiveView))
		{
			System.Windows.MessageBox.Show(Resources.Error_NotAllowedWithPerspectiveViewOpened, Resources.OperationNotAvailable, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
		}
		else
		{
			ExternalEventHandler.EnqueueOperation(delegate(UIApplication uiApp)
			{
				// The lambda reads ViewModel.Issues when the queued operation runs, not when it is
				// enqueued.
				HideAllClashPinpoints(uiApp, ViewModel.Issues);
			});
		}
	}

	private static void HideAllClashPinpoints(UIApplication uiApp, IList<IssueViewModel> issues)
	{
		ClashSphereVisibilityHelper.DeleteAllSpheres(uiApp);
		// The registry is cleared after the spheres are deleted, so it no longer maps unique IDs
		// to removed instances.
		CreatedClashSpheres.Instance.UnregisterAll();
		RevitHelpers.ActivateAndRefreshView(uiApp.ActiveUIDocument);
		issues.ToList().ForEach(delegate(IssueViewModel i)
		{
			i.IsClashShown = false;
		});
	}
}
