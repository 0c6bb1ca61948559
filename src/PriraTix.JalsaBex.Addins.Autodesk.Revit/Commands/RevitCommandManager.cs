/*
 * Wires the Revit command instances into the main window view model once, when the manager is
 * constructed. Most commands are resolved from the shared IoC container and assigned to named
 * command properties of the view model. The last three types are handed to the view model's
 * generic registration instead. The container must already be able to build every listed type with
 * its constructor arguments, or construction fails.
 */
using Autodesk.Revit.UI;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using Unity;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Commands
{
    /// <summary>
    /// This class should register all commands related to Revit.
    /// </summary>
    public class RevitCommandManager
    {
        public JalsaBexViewModel MainWindowViewModel { get; }

        public RevitCommandManager(UIApplication uiApplication, RevitAddinReference addinReference, JalsaBexViewModel rootViewModel)
        {
            this.MainWindowViewModel = rootViewModel;
            // Registration happens in the constructor, so building this object is enough to
            // populate the view model.
            RegisterApplicationCommands();
        }

        private void RegisterApplicationCommands()
        {
            // Every resolve uses the global container instance, so each command gets its
            // application, view model and event handler from what that container has registered.
            MainWindowViewModel.ViewInModelCommand = Common.Services.IocContainer.Instance.Resolve<ViewInModelApplicationCommand>();
            MainWindowViewModel.ShowClashSphereCommand = Common.Services.IocContainer.Instance.Resolve<ShowClashSphereCommand>();
            MainWindowViewModel.HideClashSphereCommand = Common.Services.IocContainer.Instance.Resolve<HideClashSphereApplicationCommand>();
            MainWindowViewModel.ShowAllClashPinpointsCommand = Common.Services.IocContainer.Instance.Resolve<ShowAllClashPinpointsCommand>();
            MainWindowViewModel.HideAllClashPinpointsCommand = Common.Services.IocContainer.Instance.Resolve<HideAllClashPinpointsCommand>();
            MainWindowViewModel.ShowClashPinpointCommand = Common.Services.IocContainer.Instance.Resolve<ShowClashPinpointCommand>();
            MainWindowViewModel.HideClashPinpointCommand = Common.Services.IocContainer.Instance.Resolve<HideClashPinpointCommand>();
            // The HideSavedElementsCommand property receives a RestoreViewStateCommand, so binding
            // to it restores both the section box and element visibility.
            MainWindowViewModel.HideSavedElementsCommand = Common.Services.IocContainer.Instance.Resolve<RestoreViewStateCommand>();
            MainWindowViewModel.IsolateElementsCommand = Common.Services.IocContainer.Instance.Resolve<IsolateElementsCommand>();
            MainWindowViewModel.AddManualLocationToIssueCommand = Common.Services.IocContainer.Instance.Resolve<AddManualLocationToIssueCommand>();

            // These three go through the view model's own registration rather than named
            // properties, which are set here only for the commands above.
            MainWindowViewModel.RegisterApplicationCommand<CreateManualIssueApplicationCommand>();
            MainWindowViewModel.RegisterApplicationCommand<ActualViewToIssueApplicationCommand>();
            MainWindowViewModel.RegisterApplicationCommand<ViewsToIssuesApplicationCommand>();
        }
    }
}
