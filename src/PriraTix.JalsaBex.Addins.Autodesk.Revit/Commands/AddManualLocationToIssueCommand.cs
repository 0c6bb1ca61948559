/*
 * Adds a manually picked location to an existing issue, which the command receives as its
 * parameter. Execute builds a handler from the issue, the shared external event handler and the
 * point picker service, and runs it. The handler is disposed when Execute returns.
 */
using System;
using Autodesk.Revit.UI;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.Utils;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using System.Windows.Threading;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Commands;

public class AddManualLocationToIssueCommand : RevitApplicationCommand
{
	private readonly IUserPointPickerService userPointPickerService;

	public AddManualLocationToIssueCommand(UIApplication uiApplication, JalsaBexViewModel viewModel, ExternalEventHandler externalEventHandler, IUserPointPickerService userPointPickerService)
		: base(uiApplication, viewModel, externalEventHandler)
	{
		base.Command = new RelayCommand<IssueViewModel>(Execute, CanExecute);
		this.userPointPickerService = userPointPickerService;
	}

	private bool CanExecute(IssueViewModel issueVm)
	{
		// The issue argument is not used; availability depends only on the active view.
		return RevitModelInformationProvider.CanCreateViewpointFromActiveViewForLocalize;
	}

	private void Execute(IssueViewModel issueVm)
	{
		// A failed thread check throws InvalidOperationException instead of marshalling the call.
		if (!Dispatcher.CurrentDispatcher.CheckAccess())
		{
			throw new InvalidOperationException("This method must be called on the main thread.");
		}
		using AddManualLocationToIssueOperationHandler addManualLocationToIssueOperationHandler = new AddManualLocationToIssueOperationHandler(issueVm, ExternalEventHandler, userPointPickerService);
		addManualLocationToIssueOperationHandler.Execute();
	}
}
