/*
 * Wires the Tekla-specific commands into the main view model as soon as it is constructed, so
 * creating an instance is itself the registration step. The two issue-creation commands are
 * registered by type for the add-button location. The view-in-model and isolate-elements commands
 * are built here from the shared client and view model and assigned straight to view-model
 * properties.
 */
using PriraTix.JalsaBex.Addins.Common.Commands;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Addins.Trimble.TeklaStructures.Commands;
using PriraTix.JalsaBex.Addins.Trimble.TeklaStructures.Services;

namespace PriraTix.JalsaBex.Addins.Trimble.TeklaStructures.Commands
{
	internal class TeklaCommandManager
	{
		public JalsaBexViewModel MainWindowViewModel { get; }

		public TeklaClient TeklaClient { get; }

		public TeklaCommandManager(TeklaClient teklaClient, JalsaBexViewModel jalsaBexViewModel)
		{
			this.MainWindowViewModel = jalsaBexViewModel;
			this.TeklaClient = teklaClient;
			this.RegisterApplicationCommands();
		}

		private void RegisterApplicationCommands()
		{
			this.MainWindowViewModel.RegisterApplicationCommand<ActualViewToIssueCommand>(ApplicationCommandLocation.AddButton);
			this.MainWindowViewModel.RegisterApplicationCommand<ViewsToIssuesCommand>(ApplicationCommandLocation.AddButton);
			this.MainWindowViewModel.ViewInModelCommand = new ViewInModelCommand(this.TeklaClient, this.MainWindowViewModel);
			this.MainWindowViewModel.IsolateElementsCommand = new IsolateElementsCommand(this.TeklaClient, this.MainWindowViewModel);
		}
	}
}
