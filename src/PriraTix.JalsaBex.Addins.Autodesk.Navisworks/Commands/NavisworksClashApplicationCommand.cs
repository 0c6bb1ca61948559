/*
 * Provides the base class for clash-related commands and gives them typed access to the view
 * model's clash sphere collection.
 */
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Utils;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Commands
{
    public class NavisworksClashApplicationCommand : NavisworksApplicationCommand
    {
        protected NavisworksClashApplicationCommand(JalsaBexViewModel viewModel, OperationQueueManager operationQueueManager, string commandText, INavisworksVisibleClashSphere visibleClashSpheres)
            : base(viewModel, operationQueueManager, commandText)
        {
            //Do nothing, not used.
        }

        /// <summary>
        /// Read from the view model rather than from the constructor argument; the cast throws
        /// InvalidCastException if that object is not a VisibleClashSpheres.
        /// </summary>
        protected VisibleClashSpheres VisibleClashSpheres => (VisibleClashSpheres)this.ViewModel.VisibleClashSpheres;
    }
}
