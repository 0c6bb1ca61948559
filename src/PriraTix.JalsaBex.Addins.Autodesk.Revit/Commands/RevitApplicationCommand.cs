/*
 * Base for the add-in's Revit commands. It holds the UI application, the main view model and the
 * external event handler that derived commands use to queue work for Revit. It also provides the
 * shared availability checks: active view is 3D, issue list ready, and a perspective guard that
 * warns the user. Derived commands build their relay command in their own constructors on top of
 * the protected constructor here.
 */
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PriraTix.JalsaBex.Addins.Common.Commands;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Commands
{
    /// <summary>
    /// Predefined class helping to create RevitApplicationCommand.
    /// This class contains the root command text.
    /// </summary>
    public class RevitApplicationCommand : ApplicationCommand
    {
        public RevitApplicationCommand(UIApplication uiApplication, JalsaBexViewModel viewModel, ExternalEventHandler externalEventHandler, string text) : base(text)
        {
            UiApplication = uiApplication;
            ViewModel = viewModel;
            this.ExternalEventHandler = externalEventHandler;
        }

        /// <summary>
        /// Variant without command text, used by derived commands that only set Command.
        /// </summary>
        protected RevitApplicationCommand(UIApplication uiApplication, JalsaBexViewModel viewModel, ExternalEventHandler externalEventHandler)
        {
            UiApplication = uiApplication;
            ViewModel = viewModel;
            this.ExternalEventHandler = externalEventHandler;
        }

        protected ExternalEventHandler ExternalEventHandler { get; }

        protected UIApplication UiApplication { get; }

        protected JalsaBexViewModel ViewModel { get; }

        /// <summary>
        /// The "as" cast gives null when the view model's provider is not the Revit type, so
        /// callers must handle null.
        /// </summary>
        protected internal RevitModelInformationProvider RevitModelInformationProvider => ViewModel.ModelInformationProvider as RevitModelInformationProvider;

        /// <summary>
        /// Returns true, after showing a warning box, when the operation must be blocked; inside an
        /// active RevitExecutionScope it returns false without a dialog.
        /// </summary>
        protected bool VerifyIfInPerspectiveView()
        {
            if (RevitExecutionScope.IsActive == false && RevitHelpers.IsPerspectiveView(UiApplication.ActiveUIDocument.ActiveView))
            {
                MessageBox.Show(Properties.Resources.Error_NotAllowedWithPerspectiveViewOpened, Properties.Resources.OperationNotAvailable, MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.None);
                return true;
            }

            return false;
        }

        protected bool IsActiveView3D()
        {
            // False when there is no open document or active view, because the null-conditional
            // chain yields null, which is not a View3D.
            return UiApplication?.ActiveUIDocument?.ActiveView is View3D;
        }

        protected bool IsIssuesListAvailable()
        {
            // The list counts as available only when a project is selected and no load is in
            // progress.
            return ViewModel?.SelectedProject is not null && ViewModel.Loading == false;
        }
    }
}
