/*
 * Builds an IssueHistoryViewModel that shows one title change-set by a sample user, with its
 * change details attached and expanded. The change-set view model is created first. An
 * IssueChangesViewModel is then built from that change-set's change type and the single-entry
 * change list, and is assigned back to it. Finally the list replaces ChangeSets.
 */
using System.Collections.Generic;
using System.Linq;

using PriraTix.JalsaBex.Addins.Common.ViewModels;

using JalsaBex.Common.WebAPI.Models.Model.v2;
using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;

namespace PriraTix.JalsaBex.Addins.Common.SampleData
{
    public class DesignIssueHistoryViewModel : IssueHistoryViewModel
    {
        public DesignIssueHistoryViewModel()
        {
            // CreationDate uses the current UTC time, so the shown date changes on each load.
            var designChangesets = new List<IssueChangeSetViewModel>
            {
                new IssueChangeSetViewModel(new IssueChangeSet()
                {
                    ChangeType = ChangeType.Title,
                    CreationDate = System.DateTime.UtcNow,
                    Author = new UserSummary
                    {
                        Email = "the_design_user@designer.example",
                        FirstName = "TheDesign",
                        LastName = "User"
                    }
                })
            };

            var changes = new List<IssueChange>
            {
                new IssueChange
                {
                    // A null old value with a new value shows the property being set from nothing.
                    Property = "Title",
                    OldValue = null,
                    NewValue = "Very Long New Value, This Is Incredible, I'm probably gonna die."
                }
            };

            // The list holds exactly one entry, so First() returns the change-set these changes
            // belong to.
            var designChangeset = designChangesets.First();
            var changedProperties = new IssueChangesViewModel(designChangeset.ChangeSet.ChangeType, changes);
            designChangeset.ChangesViewModel = changedProperties;
            // Expanded so the designer renders the change details rather than only the header.
            designChangeset.AreDetailsExpanded = true;

            ChangeSets = designChangesets;
        }
    }
}
