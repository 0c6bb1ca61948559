using PriraTix.JalsaBex.Addins.Common.Commands;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Properties;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Addins.Common.Views;
using Unity;

namespace PriraTix.JalsaBex.Addins.Autodesk.AutoCAD.Commands
{
    /// <summary>
    /// AutoCAD Application Command to create a new Issue from the Active Viewport in AutoCAD.
    /// </summary>
    /// <seealso cref="PriraTix.JalsaBex.Addins.Autodesk.AutoCAD.Commands.AutoCadApplicationCommand" />
    public class CreateIssueCommand : AutoCadApplicationCommand
    {
        public CreateIssueCommand(JalsaBexViewModel rootViewModel)
            : base(rootViewModel, Resources.IssueFromActiveViewText)
        {
            // Enabled only with a selected project, an open drawing and edit-issue permission, as
            // checked by the provider.
            Command = new RelayCommand(ExecuteCommand, p => ModelInformationProvider.CanCreateViewpointFromActiveView);
        }

        /// <summary>
        /// Executes the public command. This method implements the base abstract method and creates a 
        /// new Issue from the active view.
        /// </summary>
        private void ExecuteCommand()
        {
            // resolve the new issue dialog
            var issueViewModel = ResolveService<IssueFromActualViewViewModel>();

            // new info requested
            var info = new ModelViewInformationRequested().IncludeSnapshotAndCameraInformation(true);
            // add a new viewpoint to the viewmodel
            var viewpoint = ModelInformationProvider.BuildViewpointFromActiveView(info);

            // The viewpoint is built synchronously, not through the operation queue, and only with
            // snapshot and camera data. It is added before the modal window opens so the dialog
            // shows it.
            issueViewModel.AddNewViewpoint(viewpoint);

            // show issue
            IocContainer.Instance.Resolve<IWindowManager>().ShowModalWindow<IssueInformationWindow>(issueViewModel);
        }
    }
}
