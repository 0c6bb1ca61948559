/*
 * Debug command that queues a call to RevitHelpers.GetCameraInformation for the active document
 * and its active view. The call runs through the external event handler, and the command is gated
 * by project, document, permission and view-type checks.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Commands;

public class DebugCommand : RevitApplicationCommand
{
	private readonly IPermissionService permissionService;

	public DebugCommand(UIApplication uiApplication, JalsaBexViewModel viewModel, ExternalEventHandler externalEventHandler, IPermissionService permissionService)
		: base(uiApplication, viewModel, externalEventHandler, "Debug hidden elements")
	{
		this.permissionService = permissionService;
		base.Command = new RelayCommand(delegate
		{
			ExternalEventHandler.EnqueueOperation(GetCameraInformation);
		}, CanExecuteCommand);
	}

	private void GetCameraInformation(UIApplication uiApp)
	{
		RevitHelpers.GetCameraInformation(uiApp.ActiveUIDocument, uiApp.ActiveUIDocument.ActiveView);
	}

	/// <summary>
	/// Enabled only when a project is selected, a document is open and the user may edit issues.
	/// The active graphical view must also be an orthographic 3D view, a drafting view, a plan or a
	/// section.
	/// </summary>
	private bool CanExecuteCommand(object obj)
	{
		UIDocument result;
		bool num = ViewModel.SelectedProject != null && (result = base.UiApplication.ActiveUIDocument) != null && result.Document != null;
		if (!num)
		{
			return false;
		}
		if (!permissionService.CanEditIssue())
		{
			return false;
		}
		// A perspective View3D fails the first test and matches none of the other types, so it
		// disables the command.
		return (base.UiApplication.ActiveUIDocument.ActiveGraphicalView is View3D view3D && !view3D.IsPerspective) || base.UiApplication.ActiveUIDocument.ActiveGraphicalView is ViewDrafting || base.UiApplication.ActiveUIDocument.ActiveGraphicalView is ViewPlan || base.UiApplication.ActiveUIDocument.ActiveGraphicalView is ViewSection;
	}
}
