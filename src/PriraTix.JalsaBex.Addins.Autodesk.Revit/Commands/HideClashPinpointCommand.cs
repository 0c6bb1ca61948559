/*
 * Forwards a request to hide one issue's clash pinpoint to the main view model's
 * HideClashSphereCommand.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Commands;

public class HideClashPinpointCommand : RevitApplicationCommand
{
	public HideClashPinpointCommand(UIApplication uiApplication, JalsaBexViewModel mainWindowViewModel, ExternalEventHandler externalEventHandler)
		: base(uiApplication, mainWindowViewModel, externalEventHandler)
	{
		base.Command = new RelayCommand<IssueViewModel>(HideClashPinpoint, CanHideClashPinpoint);
	}

	private static bool CanHideClashPinpoint(IssueViewModel issueVm)
	{
		// A null issue yields false through the null-coalescing operator, so the command is
		// enabled only for an issue that has a clash.
		return issueVm?.HasClash ?? false;
	}

	private void HideClashPinpoint(IssueViewModel issueVm)
	{
		ViewModel.HideClashSphereCommand.Execute(issueVm);
	}
}
