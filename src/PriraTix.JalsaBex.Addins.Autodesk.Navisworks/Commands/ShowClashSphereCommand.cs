/*
 * Creates a sphere model in the active document for each clash of one issue that has no registered
 * sphere yet. Each new sphere is recorded in the shared registry under its clash unique id, and
 * the newly created models are selected. The command is enabled only with an open document and an
 * issue whose HasClash is true.
 */
using Autodesk.Navisworks.Api;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Utils;
using System.Linq;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Commands
{
   class ShowClashSphereCommand : NavisworksClashApplicationCommand
   {
      public ShowClashSphereCommand(JalsaBexViewModel viewModel, OperationQueueManager operationQueueManager, INavisworksVisibleClashSphere visibleClashSpheres)
         : base(viewModel, operationQueueManager, null, visibleClashSpheres)
      {
         Command = new RelayCommand<IssueViewModel>(ShowClashSpheres, CanShowClashSphere);
      }

      private bool CanShowClashSphere(IssueViewModel issueVm) => HasDocumentOpened() && issueVm?.HasClash == true;

      private void ShowClashSpheres(IssueViewModel issueVm)
      {
         ClashDetectivePanePluginHelper.LoadPluginIfNeeded();

         var clashes = issueVm.GetAllAvailableClashes();
         
         var clashSphereCreator = new ClashSphereCreator(Application.ActiveDocument, OperationQueueManager);
         var modelsCreated = new System.Collections.Generic.List<Model>();

         // Filtering on the registry keeps repeated runs from duplicating spheres. When every
         // clash already has a sphere, nothing is created and the selection becomes empty.
         foreach (var clash in clashes.Where(c => !VisibleClashSpheres.Contains(c.UniqueId)))
         {
            var clashSpherePos = NavisworksHelpers.GetNavisworksPoint3D(clash.Position);

            // The sphere name joins the issue number and the clash id; for example, issue 12 with
            // clash 3 gives "12_3". The cast requires Issue to be the external-service Issue type.
            var modelCreated = clashSphereCreator.ShowClashSphere(clash.UniqueId, clashSpherePos, $"{((Data.ExternalServiceObjects.Issue)issueVm.Issue).Number}_{clash.Id}");
            VisibleClashSpheres.RegisterSphere(clash.UniqueId, modelCreated, clashSpherePos);
            modelsCreated.Add(modelCreated);
         }

         Application.ActiveDocument.CurrentSelection.CopyFrom(modelsCreated.Select(x => x.RootItem));
         // This flag is set even when no new sphere was created in this call.
         issueVm.IsClashShown = true;
      }
   }
}
