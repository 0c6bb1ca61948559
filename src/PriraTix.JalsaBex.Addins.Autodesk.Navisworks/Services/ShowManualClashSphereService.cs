/*
 * Shows a sphere for the clash attached to a manual location and marks the issue's clash as shown.
 * The Clash Detective plugin is loaded first. A sphere is created and registered only if none is
 * already registered under the clash's unique id.
 */
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Utils;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using Autodesk.Navisworks.Api;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Services
{
    public class ShowManualClashSphereService
    {
        private readonly OperationQueueManager operationQueueManager;
        private readonly INavisworksVisibleClashSphere visibleClashSpheres;

        public ShowManualClashSphereService(OperationQueueManager operationQueueManager, INavisworksVisibleClashSphere visibleClashSpheres)
        {
            this.operationQueueManager = operationQueueManager;
            this.visibleClashSpheres = visibleClashSpheres;
        }

        public void ShowClashSpheres(ManualLocation manualLocation)
        {
            // The plugin is loaded even when the location turns out to have no clash.
            ClashDetectivePanePluginHelper.LoadPluginIfNeeded();

            var clash = manualLocation.AvailableClash;
            if (clash == null)
                return;

            var clashSphereCreator = new ClashSphereCreator(Application.ActiveDocument, operationQueueManager);
            // This check stops a second sphere being created for a clash that already has one.
            if (!visibleClashSpheres.Contains(clash.UniqueId))
            {
                var point3D = NavisworksHelpers.GetNavisworksPoint3D(clash.Position);
                var sphere = clashSphereCreator.ShowClashSphere(clash.UniqueId,
                        point3D,
                        $"{manualLocation.IssueViewModel.Issue.Number}_{clash.Id}");
                visibleClashSpheres.RegisterSphere(clash.UniqueId, sphere, point3D);
            }

            // The flag is set whether the sphere was just created or was already visible.
            manualLocation.IssueViewModel.IsClashShown = true;
        }
    }
}
