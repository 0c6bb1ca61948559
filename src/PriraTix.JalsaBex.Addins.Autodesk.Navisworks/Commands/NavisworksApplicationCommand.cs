/*
 * Base class for the Navisworks commands that follow. It keeps the shared view model and operation
 * queue passed to its constructor, and captures the dispatcher of the thread that builds the
 * command. Subclasses combine its two guard checks in their CanExecute predicates. The model
 * information provider is the view model's provider cast with `as`, so it is null when the
 * provider is some other type.
 */
using Autodesk.Navisworks.Api;
using PriraTix.JalsaBex.Addins.Common.Commands;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using System.Linq;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Commands
{
   public class NavisworksApplicationCommand : ApplicationCommand
   {
      protected OperationQueueManager OperationQueueManager { get; }
      protected JalsaBexViewModel ViewModel { get; }
      /// <summary>The dispatcher of the thread that built the command, Navisworks' UI thread.</summary>
      protected System.Windows.Threading.Dispatcher UiDispatcher { get; } = System.Windows.Threading.Dispatcher.CurrentDispatcher;
      public NavisworksModelInformationProvider NavisworksModelInformationProvider => ViewModel.ModelInformationProvider as NavisworksModelInformationProvider;

      public NavisworksApplicationCommand(JalsaBexViewModel viewModel, OperationQueueManager operationQueueManager, string text = "") : base(text)
      {
         ViewModel = viewModel;
         OperationQueueManager = operationQueueManager;
      }

      protected bool HasDocumentOpened()
      {
         // An active document with no loaded models also counts as not opened, so commands stay
         // disabled on an empty document.
         return Application.ActiveDocument != null && Application.ActiveDocument.Models.Any();
      }

      /// <summary>
      /// The null-conditional covers a missing view model. The check is also false while the view
      /// model is loading.
      /// </summary>
      protected bool IsIssuesListAvailable() => ViewModel?.SelectedProject != null && !ViewModel.Loading;
   }
}
