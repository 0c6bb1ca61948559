/*
 * Wires the Navisworks commands into the root view model when the manager is constructed. Each
 * command is resolved from the shared Unity container and assigned to its ICommand property on the
 * view model. Some application commands are also registered on the view model by type. Because
 * this runs inside the constructor, the container must already be able to supply every command and
 * its constructor dependencies, such as the visible clash sphere registry. Resolution failures
 * surface as exceptions from the constructor. The clash-to-issues command is wired only when a
 * particular Navisworks plugin is loaded.
 */
using Autodesk.Navisworks.Api;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using Unity;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Commands
{
   /// <summary>
   /// Registers and manages Navisworks command implementations and exposes them as ICommand properties on the root main view model.
   /// </summary>
   public class NavisworksCommandManager
   {
      public JalsaBexViewModel MainWindowViewModel { get; }

      public NavisworksCommandManager(JalsaBexViewModel rootViewModel)
      {
         MainWindowViewModel = rootViewModel;
         RegisterApplicationCommands();
      }

      private void RegisterApplicationCommands()
      {
         // This is a singleton container. Each Resolve below builds the command and injects its
         // constructor dependencies.
         var iocContainer = IocContainer.Instance;
         
         MainWindowViewModel.ViewInModelCommand = iocContainer.Resolve<ViewInModelCommand>();

         // Clash sphere commands
         MainWindowViewModel.ShowClashSphereCommand = iocContainer.Resolve<ShowClashSphereCommand>();
         MainWindowViewModel.ShowAllClashSpheresCommand = iocContainer.Resolve<ShowAllClashSpheresCommand>();
         MainWindowViewModel.HideClashSphereCommand = iocContainer.Resolve<HideClashSphereCommand>();
         MainWindowViewModel.HideAllClashSpheresCommand = iocContainer.Resolve<HideAllClashSpheresCommand>();

         MainWindowViewModel.ShowClashPinpointCommand = iocContainer.Resolve<ShowClashPinpointCommand>();
         MainWindowViewModel.HideClashPinpointCommand = iocContainer.Resolve<HideClashPinpointCommand>();
         MainWindowViewModel.ShowAllClashPinpointsCommand = iocContainer.Resolve<ShowAllClashPinpointsCommand>();
         MainWindowViewModel.HideAllClashPinpointsCommand = iocContainer.Resolve<HideAllClashPinpointsCommand>();

         // Clash clipping plane commands
         MainWindowViewModel.CreateClashPinpointsClippingBoxCommand = iocContainer.Resolve<CreateClashPinpointsClippingBoxCommand>();

         MainWindowViewModel.ShowAllViewPinpointsCommand = iocContainer.Resolve<ShowAllViewPinpointsCommand>();
         MainWindowViewModel.HideAllViewPinpointsCommand = iocContainer.Resolve<HideAllViewPinpointsCommand>();
         MainWindowViewModel.IsolateElementsCommand = iocContainer.Resolve<IsolateElementsCommand>();
         // The hide-saved-elements property is backed by RestoreViewStateCommand. Invoking it
         // therefore restores both element visibility and clipping planes for the issue.
         MainWindowViewModel.HideSavedElementsCommand = iocContainer.Resolve<RestoreViewStateCommand>();

         MainWindowViewModel.AddManualLocationToIssueCommand = iocContainer.Resolve<AddManualLocationToIssueCommand>();

         // FindPlugin returns null when that plugin is absent. In that case
         // OpenClashesToIssuesCommand is not assigned here, and the clash-to-issues command is not
         // registered.
         if (Application.Plugins.FindPlugin("ClashWindowCommand.Navisworks") is not null)
         {
            MainWindowViewModel.OpenClashesToIssuesCommand = iocContainer.Resolve<ClashToIssuesApplicationCommand>();
            MainWindowViewModel.RegisterApplicationCommand<ClashToIssuesApplicationCommand>();
         }

         // These three commands are registered only by type and have no dedicated property
         // assignment here.
         MainWindowViewModel.RegisterApplicationCommand<CreateManualIssueApplicationCommand>();
         
         MainWindowViewModel.RegisterApplicationCommand<ActualViewToIssueApplicationCommand>();
         MainWindowViewModel.RegisterApplicationCommand<ViewsToIssueApplicationCommand>();
      }
   }
}
