using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Windows.Input;
using PriraTix.JalsaBex.Addins.Common.Attributes;
using PriraTix.JalsaBex.Addins.Common.Models;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels
{
    /// <summary>
    /// Title, description and viewpoints of the issue being created or edited.
    /// </summary>
    public class IssueHeaderViewModel : ViewModel
    {
        private readonly ViewpointsViewerViewModel viewpointsViewer;
        private string title;
        private string description;

        public IssueHeaderViewModel()
            : this(null)
        {
        }

        public IssueHeaderViewModel(AddinReferenceBase addinReference)
        {
            Viewpoints = [];
            viewpointsViewer = new ViewpointsViewerViewModel(addinReference, Viewpoints);
            DeleteViewpointCommand = new RelayCommand(
                () => CurrentViewpointDeleteRequested?.Invoke(this, new ViewpointUpdateRequestedEventArgs { ViewpointViewModel = viewpointsViewer.CurrentViewpoint }),
                _ => viewpointsViewer.CurrentViewpoint != null);
        }

        /// <summary>Raised when the user asks to delete the current viewpoint; the issue's view model decides whether it goes.</summary>
        public event EventHandler<ViewpointUpdateRequestedEventArgs> CurrentViewpointDeleteRequested;

        public ICommand DeleteViewpointCommand { get; }

        public ObservableCollection<ViewpointViewModel> Viewpoints { get; }

        [Required]
        [ValidatableProperty]
        public string Title
        {
            get => title;
            set
            {
                title = value;
                OnPropertyChanged(true, nameof(Title));
            }
        }

        public string Description
        {
            get => description;
            set
            {
                description = value;
                OnPropertyChanged(true, nameof(Description));
            }
        }

        /// <summary>
        /// Removes the current viewpoint, unless comments refer to it.
        /// </summary>
        /// <returns>Whether the viewpoint was removed.</returns>
        public bool DeleteCurrentViewpoint(bool containsMessage)
        {
            var current = viewpointsViewer.CurrentViewpoint;
            return current != null && !containsMessage && Viewpoints.Remove(current);
        }
    }
}
