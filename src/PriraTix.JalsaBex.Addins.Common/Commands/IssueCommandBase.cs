/*
 * Base for commands on one issue. They are enabled whenever the root view model is not loading and
 * has a selected project, whatever issue is passed, and Execute does nothing unless a subclass
 * overrides it.
 */
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;

namespace PriraTix.JalsaBex.Addins.Common.Commands
{
    public abstract class IssueCommandBase : CommandBase<IssueViewModel>
    {
        protected IssueCommandBase(JalsaBexViewModel viewModel) : base(viewModel)
        {
        }

        protected override bool CanExecute(IssueViewModel issueVm)
        {
            return !ViewModel.Loading && ViewModel.SelectedProject != null;
        }

        protected override void Execute(IssueViewModel issueVm)
        {
            // Sub-Implementation
        }
    }
}
