/*
 * Binds a relay command that lets the user pick a manual location in the model for a given issue,
 * using the point picker service. The command can run only while the active view can produce a
 * viewpoint. It must be called on the UI thread. The work is handed to a short-lived operation
 * handler, which is disposed as soon as its Execute returns.
 */
using System;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Utils;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Commands;

public class AddManualLocationToIssueCommand : NavisworksApplicationCommand
{
    private readonly IUserPointPickerService userPointPickerService;

    public AddManualLocationToIssueCommand(JalsaBexViewModel viewModel, OperationQueueManager operationQueueManager, IUserPointPickerService userPointPickerService)
        : base(viewModel, operationQueueManager, null)
    {
        Command = new RelayCommand<IssueViewModel>(Execute, CanExecute);

        this.userPointPickerService = userPointPickerService;
    }

    private bool CanExecute(IssueViewModel issueViewModel)
    {
        return ViewModel.ModelInformationProvider.CanCreateViewpointFromActiveView;
    }

    private void Execute(IssueViewModel issueViewModel)
    {
        // Unlike the queued commands, a call from another thread is rejected with an exception
        // rather than re-queued.
        if (!UiDispatcher.CheckAccess())
        {
            throw new InvalidOperationException("This method must be called on the main thread.");
        }

        using (var addManualLocationToIssueOperationHandler = new AddManualLocationToIssueOperationHandler(issueViewModel, userPointPickerService))
        {
            addManualLocationToIssueOperationHandler.Execute();
        }
    }
}
