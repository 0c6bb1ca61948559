/*
 * Shows a new manual location: the clash sphere is drawn only when the user's settings do not ask
 * for billboards, and the location's overlay is always shown.
 */
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Overlays;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Services
{
    internal class ShowNewManualLocationService : ShowNewManualLocationBase
    {
        private readonly ShowManualClashSphereService showManuelClashSphereService;
        private readonly IIssueOverlayVisibility issueOverlayVisibility;
        private readonly ICurrentUserProvider currentUserProvider;

        public ShowNewManualLocationService(IIssueOverlayVisibility issueOverlayVisibility,
            ICurrentUserProvider currentUserProvider,
            ShowManualClashSphereService showManuelClashSphereService)
        {
            this.issueOverlayVisibility = issueOverlayVisibility;
            this.currentUserProvider = currentUserProvider;
            this.showManuelClashSphereService = showManuelClashSphereService;
        }

        protected override void Execute(ManualLocation manualLocation)
        {
            // With the billboard setting on, no sphere is created and only the overlay below is
            // shown.
            if (!currentUserProvider.GetCurrentUserModel().UserAddinSettings.ShowClashSpheresAsBillboardsInsteadOfSpheres)
                showManuelClashSphereService.ShowClashSpheres(manualLocation);

            issueOverlayVisibility.ShowNewManualLocation(manualLocation);   
        }

    }
}
