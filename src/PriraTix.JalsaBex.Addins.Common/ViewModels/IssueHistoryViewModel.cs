/*
 * Holds the change sets shown in an issue's history and raises a change notification when the list
 * is replaced.
 */
using System.Collections.Generic;
using PriraTix.JalsaBex.Addins.Common.Services;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels
{
    public class IssueHistoryViewModel : ViewModel
    {
        private IList<IssueChangeSetViewModel> changeSets;

        public IssueHistoryViewModel()
        {
            
        }

        public IList<IssueChangeSetViewModel> ChangeSets
        {
            get => changeSets;
            // Only assigning a new list notifies; adding items to the current list raises nothing.
            set
            {
                changeSets = value;
                OnPropertyChanged(nameof(ChangeSets));
            }
        }
    }
}
