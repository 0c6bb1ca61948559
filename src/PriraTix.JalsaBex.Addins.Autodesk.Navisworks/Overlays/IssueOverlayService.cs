/*
 * Keeps one IssueOverlayViewModel per issue Id, in step with the issues list of the
 * JalsaBexViewModel passed to Initialize. On IssuesReloaded, existing entries are refreshed, new
 * ones added and entries for vanished Ids dropped. Remove notifications from the collection
 * dispose and drop single entries. The show and hide methods toggle viewpoint and clash overlays
 * for all issues or for one Id and then raise OverlaysUpdated, except ShowNewManualLocation for an
 * unknown issue. Initialize must run before any event-driven syncing, since the handlers read the
 * stored view model.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Overlays
{
    internal class IssueOverlayService : IIssueOverlayVisibility
    {
        /// <summary>
        /// Keyed by Issue.Id, so an Id maps to at most one overlay view model.
        /// </summary>
        private readonly Dictionary<int, IssueOverlayViewModel> overlaysPerIssues = new Dictionary<int, IssueOverlayViewModel>();

        private readonly ICurrentUserProvider currentUserProvider;

        private JalsaBexViewModel jalsaBexViewModel;

        public event EventHandler OverlaysUpdated;

        public IssueOverlayService(ICurrentUserProvider currentUserProvider)
        {
            this.currentUserProvider = currentUserProvider;
        }

        private ICollection<IssueOverlayViewModel> Issues => overlaysPerIssues.Values;

        public List<IssueOverlayViewModel> GetIssuesToDraw()
        {
            // Returns a new list holding only entries whose MustBeDraw is true, so callers can
            // keep it while the map changes.
            return overlaysPerIssues.Values.Where(i => i.MustBeDraw).ToList();
        }

        /// <summary>
        /// Both this flag and the clash flag are false when the map is empty, and become true as
        /// soon as one issue holds at least one viewpoint (or clash) overlay Id.
        /// </summary>
        public bool AreViewpointsVisible => Issues.Any(i => i.ViewpointOverlayIds.Any());

        public bool AreClashesVisible => Issues.Any(i => i.ClashOverlayIds.Any());

        /// <summary>
        /// True show billboard. False, show sphere.
        /// </summary>
        private bool ShowClashPinpointsInsteadOfSphere
        {
            get
            {
                // Read from the current user model on each access, so a settings change is seen at
                // once.
                return this.currentUserProvider.GetCurrentUserModel().UserAddinSettings.ShowClashSpheresAsBillboardsInsteadOfSpheres;
            }
        }

        public void Initialize(JalsaBexViewModel jalsaBexViewModel)
        {
            this.jalsaBexViewModel = jalsaBexViewModel;
            this.jalsaBexViewModel.UserApplicationSettingsChanged += JalsaBexViewModel_UserApplicationSettingsChanged;
            this.jalsaBexViewModel.IssuesReloaded += JalsaBexViewModel_IssuesReloaded;
            this.jalsaBexViewModel.Issues.CollectionChanged += Issues_CollectionChanged;
        }

        private void JalsaBexViewModel_UserApplicationSettingsChanged(object sender, EventArgs e)
        {
            // When billboards are chosen, the view model's sphere command hides clash spheres;
            // otherwise this service hides its own clash overlays and raises OverlaysUpdated.
            if (this.ShowClashPinpointsInsteadOfSphere)
            {
                this.jalsaBexViewModel?.HideAllClashSpheresCommand.Execute(null);
            }
            else
            {
                this.HideAllClashes();
            }
        }

        private void JalsaBexViewModel_IssuesReloaded(object sender, EventArgs e)
        {
            // Collects the Ids seen in this reload so that stale entries can be found afterwards.
            var actualIssues = new List<int>();

            foreach (IssueViewModel issueViewModel in this.jalsaBexViewModel.Issues)
            {
                // An existing Id keeps its IssueOverlayViewModel instance and only swaps in the
                // new IssueViewModel; a duplicate Id in the list is treated as an update on its
                // second appearance.
                if (this.ContainsIssue(issueViewModel))
                {
                    this.UpdateIssue(issueViewModel);
                }
                else
                {
                    this.AddIssue(issueViewModel);
                }

                actualIssues.Add(issueViewModel.Issue.Id);
            }

            // ToArray copies the stale keys first, because removing from the dictionary while
            // enumerating its Keys would throw. Example: the map holds 1, 2 and 3 and the reload
            // lists 2 and 4, so 4 is added, 2 updated, and 1 and 3 removed.
            foreach (int notActualIssue in overlaysPerIssues.Keys.Except(actualIssues).ToArray())
            {
                this.overlaysPerIssues.Remove(notActualIssue);
            }

            this.NotifyOverlaysChanged();
        }

        private void Issues_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only removals are mirrored here; other actions just raise OverlaysUpdated, because
            // in this class only the reload handler adds entries.
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (IssueViewModel issueViewModel in e.OldItems)
                {
                    this.RemoveIssue(issueViewModel);
                }
            }

            this.NotifyOverlaysChanged();
        }

        private void AddIssue(IssueViewModel issueViewModel)
        {
            // Dictionary.Add throws on an Id already present, which is why the reload handler
            // checks ContainsIssue first.
            this.overlaysPerIssues.Add(issueViewModel.Issue.Id, new IssueOverlayViewModel(issueViewModel));
        }

        private bool ContainsIssue(IssueViewModel issueViewModel)
        {
            return this.overlaysPerIssues.ContainsKey(issueViewModel.Issue.Id);
        }

        private void RemoveIssue(IssueViewModel issueViewModel)
        {
            // The entry is disposed before removal, and Remove on an absent Id does nothing.
            if (this.overlaysPerIssues.TryGetValue(issueViewModel.Issue.Id, out IssueOverlayViewModel issueOverlayViewModel))
            {
                issueOverlayViewModel?.Dispose();
            }

            this.overlaysPerIssues.Remove(issueViewModel.Issue.Id);
        }

        private void UpdateIssue(IssueViewModel issueViewModel)
        {
            if (!this.overlaysPerIssues.TryGetValue(issueViewModel.Issue.Id, out IssueOverlayViewModel issueOverlayViewModel))
            {
                return;
            }

            issueOverlayViewModel.ReplaceIssueViewModel(issueViewModel);
        }

        public void ShowAllViewpoints()
        {
            foreach (IssueOverlayViewModel issueViewModel in Issues)
            {
                issueViewModel.ShowAllViewpoints();
            }

            this.NotifyOverlaysChanged();
        }

        public void HideAllViewpoints()
        {
            foreach (IssueOverlayViewModel issueViewModel in Issues)
            {
                issueViewModel.HideAllViewpoints();
            }

            this.NotifyOverlaysChanged();
        }

        public void ShowAllClashes()
        {
            foreach (IssueOverlayViewModel issueViewModel in Issues)
            {
                issueViewModel.ShowAllClashes();
            }

            this.NotifyOverlaysChanged();
        }

        public void HideAllClashes()
        {
            foreach (IssueOverlayViewModel issueViewModel in Issues)
            {
                issueViewModel.HideAllClashes();
            }

            this.NotifyOverlaysChanged();
        }

        public void ShowIssueClashes(int issueId)
        {
            // An unknown Id changes nothing but still raises OverlaysUpdated, and the same holds
            // for the per-issue methods below.
            if (this.overlaysPerIssues.TryGetValue(issueId, out IssueOverlayViewModel issueViewModel))
            {
                issueViewModel.ShowAllClashes();
            }

            this.NotifyOverlaysChanged();
        }

        public void HideIssueClashes(int issueId)
        {
            if (this.overlaysPerIssues.TryGetValue(issueId, out IssueOverlayViewModel issueViewModel))
            {
                issueViewModel.HideAllClashes();
            }

            this.NotifyOverlaysChanged();
        }

        public void ShowIssueViewpoints(int issueId)
        {
            if (this.overlaysPerIssues.TryGetValue(issueId, out IssueOverlayViewModel issueViewModel))
            {
                issueViewModel.ShowAllViewpoints();
            }

            this.NotifyOverlaysChanged();
        }

        public void HideIssueViewpoints(int issueId)
        {
            if (this.overlaysPerIssues.TryGetValue(issueId, out IssueOverlayViewModel issueViewModel))
            {
                issueViewModel.HideAllViewpoints();
            }

            this.NotifyOverlaysChanged();
        }

        public void ShowNewManualLocation(ManualLocation manualLocation)
        {
            // Unlike the per-issue methods, an unknown issue returns here without raising
            // OverlaysUpdated.
            if (!this.overlaysPerIssues.TryGetValue(manualLocation.IssueViewModel.Issue.Id, out IssueOverlayViewModel issueViewModel))
            {
                return;
            }

            // The current billboard-versus-sphere setting is passed along with the viewpoint Id.
            issueViewModel.ShowNewManualLocation(manualLocation.Viewpoint.Id.Value, this.ShowClashPinpointsInsteadOfSphere);
            this.NotifyOverlaysChanged();
        }

        private void NotifyOverlaysChanged()
        {
            this.OverlaysUpdated?.Invoke(this, EventArgs.Empty);
        }
    }
}
