using System.Runtime.CompilerServices;
using PriraTix.JalsaBex.Addins.Common;
using PriraTix.JalsaBex.Addins.Common.Commands;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using AddinReferenceBase = PriraTix.JalsaBex.Addins.Common.Models.AddinReferenceBase;

namespace PriraTix.JalsaBex.Addins.Autodesk.AutoCAD.Commands
{
    /// <summary>
    /// Command manager for AutoCAD Commands
    /// </summary>
    public class AutoCadCommandManager
    {
        /// <summary>
        /// Gets the reference to the main window view model
        /// </summary>
        public JalsaBexViewModel MainWindowViewModel { get; }

        /// <summary>
        /// Gets the addin reference
        /// </summary>
        public AddinReferenceBase AddinReference { get; }

        /// <summary>
        /// Gets the OperationQueueManager
        /// </summary>
        public PriraTix.JalsaBex.Addins.Common.Services.OperationQueueManager OperationQueueManager { get; }

        /// <summary>
        /// Registration runs last because it reads MainWindowViewModel. Creating this manager is
        /// what wires the commands.
        /// </summary>
        public AutoCadCommandManager(PriraTix.JalsaBex.Addins.Common.Services.OperationQueueManager operationQueueManager, AddinReferenceBase addinReference, JalsaBexViewModel rootViewModel)
        {
            this.OperationQueueManager = operationQueueManager;
            this.AddinReference = addinReference;
            this.MainWindowViewModel = rootViewModel;
            this.RegisterApplicationCommands();
        }

        /// <summary>
        /// Registers the application entry point commands
        /// </summary>
        private void RegisterApplicationCommands()
        {
            // Application
            this.MainWindowViewModel.RegisterApplicationCommand(new CreateIssueCommand(this.MainWindowViewModel), ApplicationCommandLocation.AddButton);

            // Viewing Commands
            this.MainWindowViewModel.ViewInModelCommand = new ViewInModelCommand(this.MainWindowViewModel);
            // Only CreateIssueCommand gets a button. The viewing commands are assigned to
            // properties for the view model to invoke.
            this.MainWindowViewModel.IsolateElementsCommand = new IsolateCommand(this.MainWindowViewModel);
            // HideSavedElementsCommand is backed by RestoreViewStateCommand.
            this.MainWindowViewModel.HideSavedElementsCommand = new RestoreViewStateCommand(this.MainWindowViewModel);
        }
    }
}
