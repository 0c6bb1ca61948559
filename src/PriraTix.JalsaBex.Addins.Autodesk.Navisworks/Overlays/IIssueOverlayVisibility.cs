/*
 * Contract for issue overlays: it reports whether viewpoints and clashes are visible, shows or
 * hides them for all issues or for one issue id, adds a manual location, and exposes an event for
 * overlay updates.
 */
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Overlays
{
    internal interface IIssueOverlayVisibility
    {
        event EventHandler OverlaysUpdated;

        bool AreViewpointsVisible { get; }

        bool AreClashesVisible { get; }

        void Initialize(JalsaBexViewModel jalsaBexViewModel);

        /// <summary>
        /// The issues whose overlays are to be drawn, as view models.
        /// </summary>
        List<IssueOverlayViewModel> GetIssuesToDraw();

        void ShowAllViewpoints();

        void HideAllViewpoints();

        void ShowAllClashes();

        void HideAllClashes();

        void ShowIssueClashes(int issueId);

        void HideIssueClashes(int issueId);

        void ShowIssueViewpoints(int issueId);

        void HideIssueViewpoints(int issueId);

        void ShowNewManualLocation(ManualLocation manualLocation);
    }
}
