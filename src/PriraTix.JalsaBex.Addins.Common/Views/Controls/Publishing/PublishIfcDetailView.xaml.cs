/*
 * Keeps the selected row of the revisions grid in sight. The view tracks DataContext changes and
 * listens to PropertyChanged only on its current ViewModel. When a
 * PublishIfcModelMappingViewModelBase reports that IsRecognizedAsRevision has become true, the
 * view scrolls the grid to its selected item.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Addins.Common.ViewModels.Publishing;

namespace PriraTix.JalsaBex.Addins.Common.Views.Controls.Publishing
{
    /// <summary>
    /// Interaction logic for PublishIfcDetailView.xaml
    /// </summary>
    public partial class PublishIfcDetailView
    {
        public PublishIfcDetailView()
        {
            InitializeComponent();

            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The old view model is unhooked before the new one is hooked. Otherwise a replaced
            // context could still scroll this grid, and the handler would keep that context
            // referenced.
            if (e.OldValue is ViewModel oldViewModel)
            {
                oldViewModel.PropertyChanged -= ViewModel_PropertyChanged;
            }

            if (e.NewValue is ViewModel newViewModel)
            {
                newViewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
        }

        private void ViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(PublishIfcModelMappingViewModelBase.IsRecognizedAsRevision))
            {
                // The sender is checked, not the DataContext, so only mapping view models can
                // trigger a scroll. A change to false leaves the grid where it is.
                if (sender is PublishIfcModelMappingViewModelBase model)
                {
                    if (model.IsRecognizedAsRevision)
                    {
                        this.RevisionsGrid.ScrollIntoView(this.RevisionsGrid.SelectedItem);
                    }
                }
            }
        }
    }
}
