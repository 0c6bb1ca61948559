/*
 * Wraps an owner's viewpoint collection in its WPF default collection view, whose current item is
 * the viewpoint being shown. On every change of the current item it converts that viewpoint's
 * camera position through the add-in reference and raises CurrentViewpoint. The collection belongs
 * to the caller; this class only reads it and replaces items in it.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;
using System.Windows.Input;
using PriraTix.JalsaBex.Addins.Common.Models;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels
{
    /// <summary>
    /// Browses the viewpoints of an issue one at a time.
    /// </summary>
    public class ViewpointsViewerViewModel : ViewModel
    {
        private readonly AddinReferenceBase addinReference;
        private readonly ObservableCollection<ViewpointViewModel> viewpoints;

        public ViewpointsViewerViewModel(AddinReferenceBase addinReference, ObservableCollection<ViewpointViewModel> viewpoints)
        {
            this.addinReference = addinReference;
            this.viewpoints = viewpoints;
            // GetDefaultView returns the same view for the same collection, so other bindings on
            // that collection share this current item.
            ViewpointsView = CollectionViewSource.GetDefaultView(viewpoints);
            ViewpointsView.CurrentChanged += (sender, args) => OnCurrentViewpointChanged();
            // A view over an empty collection has no current item; the first viewpoint added becomes it.
            viewpoints.CollectionChanged += (sender, args) =>
            {
                if (CurrentViewpoint == null)
                {
                    ViewpointsView.MoveCurrentToFirst();
                }
            };
            // Covers a viewpoint that is already current at construction, since no CurrentChanged
            // fires for it.
            OnCurrentViewpointChanged();
        }

        public ICollectionView ViewpointsView { get; }

        public ViewpointViewModel CurrentViewpoint => ViewpointsView.CurrentItem as ViewpointViewModel;

        public ICommand SelectCommand { get; set; }

        public void ReplaceCurrentViewpoint(ViewpointViewModel viewpoint)
        {
            // IndexOf gives -1 when there is no current viewpoint, and then nothing is replaced.
            int index = viewpoints.IndexOf(CurrentViewpoint);
            if (index < 0)
            {
                return;
            }

            // Replacing by index keeps the viewpoint's position; MoveCurrentTo then selects the
            // new item, which fires CurrentChanged and fills its camera descriptions.
            viewpoints[index] = viewpoint;
            ViewpointsView.MoveCurrentTo(viewpoint);
        }

        private void OnCurrentViewpointChanged()
        {
            // Camera position in the host's units; the viewpoint falls back to meters when the host can't convert.
            var position = CurrentViewpoint?.Viewpoint?.CameraInformation?.Position;
            // With a null add-in reference or no camera position, the descriptions are left as
            // they are, but the change is still raised.
            if (addinReference != null && position != null)
            {
                CurrentViewpoint.CameraInfoPosXDescription = addinReference.TryConvertFromMeters(position.X);
                CurrentViewpoint.CameraInfoPosYDescription = addinReference.TryConvertFromMeters(position.Y);
                CurrentViewpoint.CameraInfoPosZDescription = addinReference.TryConvertFromMeters(position.Z);
            }

            OnPropertyChanged(nameof(CurrentViewpoint));
        }
    }
}
