/*
 * Holds one image source, typed as object so any bindable value fits, and notifies bindings each
 * time it is set.
 */
namespace PriraTix.JalsaBex.Addins.Common.ViewModels
{
    public class ImageViewerViewModel : ViewModel
    {
        #region Propriétés
        private object imageSource;
        public object ImageSource
        {
            get => imageSource;
            set
            {
                imageSource = value;
                OnPropertyChanged(nameof(ImageSource));
            }
        }
        #endregion Propriétés

        #region Constructeurs

        public ImageViewerViewModel(object imageSource)
        {
            // Assigning through the property also raises a notification during construction.
            ImageSource = imageSource;
        }

        #endregion Constructeurs
    }
}
